/*
 * Declares the game's shared vocabulary: enumerations, three plain structs, a few small interfaces
 * and one delegate, with cutscene types in the CinemaDirector namespace. No type here holds
 * behaviour; every member is an enum value, a public field, an interface signature or a delegate
 * signature. Most enums number their members implicitly from 0, so inserting or reordering a
 * member changes the integer of every later member wherever these values are stored or cast as
 * numbers. A few enums pin values explicitly, start above 0 or use negatives, and StateMask
 * describes a packed 32-bit cell layout through masks paired with shift counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values run Closed 0, Opened 1, Started 2, Completed 3, TimeUp 4, because the alias below takes
/// no new number.
/// </summary>
public enum ActivityStatus {
    Closed = 0,
    /// <summary>
    /// None is a second name for 0, not a separate state, so ActivityStatus.None ==
    /// ActivityStatus.Closed is true. Since two names share 0, Enum.ToString on that value may
    /// return either name.
    /// </summary>
    None = Closed,
    Opened,
    Started,
    Completed,
    TimeUp,
};
/// <summary>
/// Undefined is 0, so a default or uninitialised ActivityType reads as Undefined.
/// </summary>
public enum ActivityType {
    Undefined,
    DailyEvent_FoodTruck_A,
    DailyEvent_SaveMoney,
    DailyEvent_Balloon_A,
    DailyEvent_LuckyStreak,
    Summer_Event_A,
    DailyEvent_Ducks,
    feature_promotion_amazon,
    Apple_Feature_0801,
    ToyCarEvent,
};
public enum AdditionType {
    IceLayer,
    Tiles,
    RedCarpet,
};
public enum AlertType {
    OK,
};
public enum AutoStartPropType {
    Square,
    Line,
    ColorBomb,
};
public enum CollectionType {
    ToyUnicorn,
};
public enum CutsceneStartType {
    Event,
    OtherNoBlock,
    Block,
};
public enum DataModelPriority {
    Low,
};
public enum ElementColor {
    MagicMirror,
};
/// <summary>
/// There is no None member: Waffle is 0, so a default ElementType is Waffle. The members run 0 to
/// 16, ending with MarkedJelly at 16.
/// </summary>
public enum ElementType {
    Waffle,
    MiceBox,
    CupCake,
    AntiqueBox,
    Stone,
    ColorCopier,
    CottonCandy,
    Jelly,
    FireWork,
    Table,
    Lamp,
    CuckooClock,
    Door,
    Statue,
    Telephone,
    TrainCarriage,
    MarkedJelly,
};
public enum FriendType {
    MM,
};
public enum GameServerRequestCmd {
    GetActivityIDs,
    GetActivityInfo,
    GetEventCRobotsInfo,
    GetFriendList,
    Visit,
    GetUserData,
};
public enum HopEnvStatus {
    None,
    Normal,
    Visit,
    Cutscene,
    Editer,
    BeachPartyMap,
};
public enum IOrderActionType {
    FacebookConnectAward,
    PurchaseNotice,
    Activity,
    UnlockProp,
    TaskUpdateShow,
    EvaluationBox,
    VersionUpdateMail,
    DailyBonus,
    UserData,
    DeepLinkAward,
    Promotion,
};
public enum ItemType {
    Addition,
    Element,
    Obstacle,
};
/// <summary>
/// The 32 members take positions 0 (id) to 31 (useProp) in declaration order. Any code that casts
/// them to ints depends on that order.
/// </summary>
public enum KeytutoConfEnum {
    id,
    actLv,
    actScene,
    tutoIndex,
    nextIndex,
    actNext,
    delayActive,
    isBlock,
    trigger,
    tiggermove,
    resetIndex,
    isMask,
    touchDelay,
    tutoType,
    delayShow,
    hightCells,
    ctrlCells,
    gameObjNames,
    introPos,
    introOffest,
    showContinue,
    continuePos,
    arrowDir,
    showCenterBox,
    title,
    desc,
    img,
    npc,
    npcPos,
    showContinuebtn,
    isShowOnce,
    useProp,
};
public enum KeytutoinswitchscenconfEnum {
    actLv,
    img,
    title,
};
public enum LELevelPattern {
    None,
    Paint,
    Book,
    Book_Antique,
    Book_Mice,
    Book_ToyUnicorn,
    Teddy,
    Lights,
};
public enum LangConfEnumsFileEnum {
    langConf,
};
public enum LauncherLoadingStep {
    DownloadResouce,
    GameManagerLaunch,
    LoadMapScene,
    PlayAnimation,
};
public enum LevelEndBonusEnumsFileEnum {
    LevelEndBonus,
    BirdsWeights,
};
/// <summary>
/// None is 0, so an unset reason is distinct from OutOfMoves (1) and ClockTimeUp (2).
/// </summary>
public enum LevelFailReason {
    None,
    OutOfMoves,
    ClockTimeUp,
};
public enum LevelGroupType {
    Main,
    Bonus,
    BeachActivity,
    Other,
};
public enum LevelLogResult {
    Failed,
    Succ,
    QuitLevel,
    QuitApp,
    QuitLevelWithoutSwap,
};
public enum LevelModeType {
    CollectItems,
    ExitMusicNote,
    SprawlJam,
    ReachLollipop,
    FindTreasure,
    FindMice,
    FindAntique,
    FindEnvelope,
    DoorAndKey,
    CollectCuckooClock,
    RedCarpet,
    ToyTrain,
};
public enum LevelPlayStep {
    None,
    Start,
    Playing,
    JammingTime,
    Ended,
};
/// <summary>
/// Numbering starts at 1 (Bear) and ends at Vase2 = 10, so 0, which is also the default value, has
/// no member name.
/// </summary>
public enum LevelProgressIconType {
    Bear = 1,
    Compote,
    Cup,
    MusicBox,
    Sofa,
    Vase,
    Compote2,
    Cup2,
    Sofa2,
    Vase2,
};
public enum LevelResult {
    None,
    Win,
    Failed,
    Quit,
};
public enum LevelSetConfEnum {
    PassLevelReward,
    BombReward,
    hintInterval,
    OpenTutor,
    maxOpenedLevel,
    IsColorBombTirggerByBomb,
};
public enum LevelSetConfEnumsFileEnum {
    LevelSetConf,
};
public enum LevelStartGotoType {
    Energy,
    PropBuy,
};
public enum LevelSupplyEnumsFileEnum {
    LevelSupply,
};
public enum LevelVedeoTutorialEnumsFileEnum {
    LevelVideoTutorial,
};
public enum LocalMailsEnumsFileEnum {
    localMails,
};
public enum MapAnimalGenerateSource {
    Default,
    BonusLevel,
};
public enum MapAreaConfEnumsFileEnum {
    AreaConfig,
};
public enum MapCharactorConfEnumsFileEnum {
    CharactorMoveAnimConfig,
    CharactorConfig,
    AnimSoundConfig,
};
public enum MapCloseupConfEnumsFileEnum {
    Closeup,
};
public enum MapConfigConfEnumsFileEnum {
    MapConfig,
};
public enum MapObjectConfEnumsFileEnum {
    ObjectConfig,
    SkinConfig,
    SkinGroupConfig,
};
public enum MapObjectNameConfEnumsFileEnum {
    ObjectNameConfig,
};
public enum MapPointConfEnumsFileEnum {
    MapPointConfig,
    TalkConfig,
    ClickFeedbackConfig,
};
public enum MapTaskConfEnumsFileEnum {
    TaskConfig,
    EventConfig,
};
public enum MapType {
    House,
    Island,
    BeachParty,
};
/// <summary>
/// The values 1, 2 and 4 are single distinct bits and 3 is skipped. Horizontal | Vertical therefore
/// gives 3, which has no name of its own. The type has no Flags attribute.
/// </summary>
public enum MatchType {
    None,
    Horizontal,
    Vertical,
    Foursquare = 4,
};
public enum MixedCustomerType {
    None,
    Monkey,
    Cat,
    Rabbit,
    Dog,
    Fairy,
    Parrot,
    Deer,
    Bear,
    GrandMa,
    Sheep,
    Schnauzer,
    Lady,
};
public enum ModelPropKey {
    UserMusic,
    UserSound,
    UserCash,
    UserEnergy,
    UserStar,
    UserLevel,
    UserProps,
    UserStartProps,
    UserLevelInfo,
    UserTask,
    UserUnlimitedEnergy,
    LevelMoves,
    LevelStars,
    LevelScore,
    LevelTargets,
    LevelTargetsInstantly,
    FacebookLoginLogout,
    UserFriends,
    FriendMaxLevel,
    FriendsAction,
    FriendsLevelInfo,
    Picture,
    SuccessfulSwitch,
    LevelTargetSatisfied,
    OnExitElement,
    CurrentMap,
};
public enum MouseState {
    Empty,
    MouseMoving,
};
public enum MusicNoteType {
    None,
    SixteenthNote,
    EighthNote,
    GClef,
};
/// <summary>
/// 0 is unnamed, so default(NetworkStatusConnectType) matches no member. CarrierData follows Wifi
/// as 2, and Unknow is pinned at 9.
/// </summary>
public enum NetworkStatusConnectType {
    Wifi = 1,
    CarrierData,
    Unknow = 9,
};
public enum ObstacleType {
    None,
    Pretzel,
    Bubble,
    Chain,
    Container,
    IceBlock,
};
public enum OccurrenceType {
    Possible,
    Inevitable,
    Impossible,
};
/// <summary>
/// Numbering starts at 1 (Exchange), leaving the default value 0 without a name.
/// </summary>
public enum OperationType {
    Exchange = 1,
    UseProp,
    Shuffle,
};
public enum PaySourceVia {
    None,
    AddFiveStep,
    BuyPropItem,
    EnergyBox,
    UserBar,
    SpeedUp,
    BuySkin,
    GiftBox,
    SaveMoneyActivityBox,
    BeachActivityBuyEnergyBox,
};
[Serializable]
public enum PlatformType {
    None,
    Facebook,
};
/// <summary>
/// Groups are placed in blocks of ten starting at 10, so the numbers do not follow declaration
/// order. Default stays at 0.
/// </summary>
public enum PoolGroup {
    Default,
    /// <summary>
    /// The health variants follow implicitly: MiceBox_hp1 to MiceBox_hp4 are 11 to 14, inside the
    /// MiceBox block of ten.
    /// </summary>
    MiceBox = 10,
    MiceBox_hp1,
    MiceBox_hp2,
    MiceBox_hp3,
    MiceBox_hp4,
    Book = 20,
    /// <summary>
    /// Pretzel_hp1 to Pretzel_hp5 take 31 to 35. A sixth variant would still fit before Ice at 40.
    /// </summary>
    Pretzel = 30,
    Pretzel_hp1,
    Pretzel_hp2,
    Pretzel_hp3,
    Pretzel_hp4,
    Pretzel_hp5,
    Ice = 40,
    Addition = 50,
    Cake = 60,
    Invelop = 70,
    AntiqueBox = 80,
    Stone = 90,
    CottonCandy = 100,
    ColorCopier = 110,
    FireWork = 120,
    MagicMirror = 130,
    Table = 140,
    Lamp = 150,
    Tile = 160,
    CuckooClock = 170,
    Door = 180,
    Statue = 190,
    Telephone = 200,
    Lawnmower = 210,
    RedCarpet = 220,
    MarkedJelly = 230,
};
public enum PoolObjectResource {
    Resource,
    AssetsBundle,
};
/// <summary>
/// Global is declared before Map and Level but is pinned, so the values are None 0, Map 1, Level 2
/// and Global 4095.
/// </summary>
public enum PoolPlace {
    None,
    /// <summary>
    /// 4095 is 0xFFF, the low twelve bits all set, so Global &amp; Map == Map and Global &amp;
    /// Level == Level both hold.
    /// </summary>
    Global = 4095,
    Map = 1,
    Level = 2,
};
public enum PopupEffectType {
    NONE,
    SLIDE_UP,
    SLIDE_DOWN,
    SLIDE_LEFT,
    SLIDE_RIGHT,
    FADE,
    JELLY,
    DIY,
};
public enum PopupPanelCloseType {
    Close,
    OK,
    Goto,
};
public enum PopupPanelType {
    Default,
    Add5,
    Alert_DownloadFinishReloadMapScene,
    Alert_UserId,
    Alert_LevelLocked,
    Alert_UserDataException,
    Alert_ResetUserData,
    Alert_UserDataDisSyncable,
    Alert_CheatAuthChanged,
    Alert_ServerUrlChanged,
    Alert_GroupIdChanged,
    Alert_FBFailed,
    Alert_EnergyFull,
    Alert_RatingSendSucc,
    CheatPanel,
    CongratulationTip,
    DiamondShop,
    Endbox,
    Endboxwin,
    EnergyBox,
    FacebookConnectBox_Auto,
    FacebookConnectBox_Award,
    FacebookConnectBox_Got,
    FacebookLoginSucc,
    FacebookLoginFailed,
    FacebookLogout,
    LevelRequirePreview,
    Notifications,
    QuitConfirm,
    GameQuitComfirmBox,
    StartBox,
    PropBuyBox,
    PropClaimBox,
    PropBuyPromptBox,
    PurchasePromptBox_Succ,
    PurchasePromptBox_Failed,
    PurchasePromptBox_ServerError,
    PurchasePromptBox_Invalid,
    SendMessageBox,
    TutoBtn_Bottom_Panel,
    TutoBtn_Center_Panel,
    DailyBonus,
    Evaluation,
    OpenGiftView,
    AddStarBox,
    TimeSpeedUpBox,
    SettingBox,
    ChooseAvatarBox,
    MailBox,
    MailPaper,
    TaskUpdateUI,
    GameBonusBox,
    InputNameBox,
    CommingSoon,
    NetworkDisconnectivityBox,
    ResourcesDownloadBox,
    NotEnoughStorageBox,
    UserSyncChooseBox,
    CharacterScreen,
    CharacterInfoBox,
    RoomCompeleteBox,
    LevelFailedPropBuyBox,
    FB1stLoginAwardBox,
    FacebookConnectedBox,
    UserSyncConfirmBox,
    RatingGameFeedbackBox,
    Alert_NoAds,
    VideoAdsRewardBox,
    CoinSaleGiftBox,
    RatingTransistionPopup,
    LanguageSettingBox,
    LanguageSettingComfirmBox,
    CoinSaleFeatureGiftBoxPop,
    Alert_FeatureGiftTip,
    AmazonGiftBox,
    Alert_AmazonGiftTip,
    FindDucksGiftBox,
    EasterDayActivityMainUI,
    EasterDayActivityMapEnegyUI,
    FoodTruckActivityMainUI,
    SaveMoneyActivityBox,
    ConfirmBox,
    BalloomPromptAddFive,
    BalloonActivityBox,
    WorldMapBox,
    LuckyStreakActivityBox,
    LuckyStreakPomptAddFive,
    DeepLinkAwardErrorBox,
    BeachActivityChanceUI,
    BeachActivityIntroUI,
    BeachActivityMainUI,
    BeachActivityStatusUI,
    BeachActivityPromptQuitLevel,
    ObstaclesIntroducePanel,
    Alert_BeachActivityClose,
    FindDucksActivityMainUI,
    FindDucksActivityMapEnergyUI,
    ToyCarRacingActivityIntroUI,
    ToyCarRacingActivityMainUI,
    ToyCarRacingActivitySelectTeamUI,
    ToyCarRacingActivityStartRaceUI,
    ToyCarRacingLevelQuitConfirmUI,
};
public enum PopupPanelWayType {
    Normal,
    Recover,
    SLIDE_UP,
    SLIDE_DOWN,
    SLIDE_LEFT,
    SLIDE_RIGHT,
};
[Serializable]
public enum ProgressType {
    Speed,
    Step,
};
public enum PromotionCheckPoint {
    MapScene,
    DiamondShop,
};
public enum PropConfEnumsFileEnum {
    PropConf,
};
/// <summary>
/// Count is 5, the number of members before it (None counted). StartPropType's Count below is
/// likewise 4.
/// </summary>
public enum PropsType {
    None,
    Spoon,
    Cross,
    ColorBomb,
    Add5Moves,
    Count,
};
public enum RequireType {
    LevelRequirePreview,
    LevelTopBar,
    LevelFailed,
    LevelAddFive,
    LevelStartPreview,
};
public enum ResourceType {
    Text,
    Json,
    Bin,
    Texture,
    Prefab,
};
public enum RewardBoxSourceType {
    None,
    DailyBonus,
    Gift,
    BonusGift,
    BalloonActivity,
    BeachActivity,
    DeepLink,
    ToyCarActivity,
};
/// <summary>
/// As a struct, a default RoundData has every field zero, which makes roundType State. It is copied
/// on assignment.
/// </summary>
public struct RoundData {
    public int roundId;
    public RoundType roundType;
    public long roundTime;
    public int subId;
};
public enum RoundType {
    State,
    Operation,
};
public enum SaveMoneyPigState {
    state1,
    state2,
    state3,
    state4,
    state5,
};
public enum SaveMoneyState {
    NotReachMininum,
    ReceiveMininumButNotFull,
    Full,
};
public enum SceneType {
    None,
    LauncherScene,
    MapScene,
    LevelScene,
    LevelEditorScene,
    LoadingScene,
};
public enum ShareAction {
    ShowEntry,
    ShareSucc,
};
/// <summary>
/// Members run 0 to 5 up to fromChristmasShopBox. keepSameReason then jumps to 7, leaving 6
/// unnamed, and the members after it continue 8 to 14.
/// </summary>
public enum ShowStartBoxReason {
    fromTask,
    fromMapButton,
    fromPriorLevel,
    fromCurrentFailedLevel,
    otherReason,
    fromChristmasShopBox,
    /// <summary>
    /// Pinned at 7. Every later member's value is counted from here, so fromToyCarRacingActivity is
    /// 14.
    /// </summary>
    keepSameReason = 7,
    fromEasterDayActivity,
    fromFoodTruckActivity,
    fromBalloonActivity,
    fromLuckyStreakActivity,
    fromBeachActivity,
    fromFindDucksActivity,
    fromToyCarRacingActivity,
};
public enum ShuffleType {
    Normal,
    ContainCellsUnderCurtains,
};
/// <summary>
/// None is -1, so Task takes 0 and is also what a default SkinCustomizePanelEntry reads as.
/// </summary>
public enum SkinCustomizePanelEntry {
    None = -1,
    Task,
    Edit,
    LongPress,
};
[Serializable]
public enum SkinStatusType {
    Lock,
    Unlock,
    Own,
    Current,
};
public enum SocialAction {
    Send,
    SendSucc,
    AcceptReward,
};
public enum SocialTrackSource {
    AutoLogin,
    LauncherLogin,
    SocialPanel,
    SendGiftPanel,
    AskGiftPanel,
    RoomCompletePanel,
    SettingPanel,
};
public enum SrDataConfigEnumsFileEnum {
    SRIAP,
};
public enum StartPropType {
    None,
    Stripe,
    Square,
    ColorBomb,
    Count,
};
/// <summary>
/// Masks over a 64-bit base, with every named field inside the low 32 bits. Each ...Trans member
/// equals the index of the lowest set bit of its mask. Masking and then shifting right by it brings
/// the field down to bit 0.
/// </summary>
public enum StateMask : ulong {
    /// <summary>
    /// Bit 0 alone. CellCollectionTrans also equals 1, so these two names share a value.
    /// </summary>
    CellNotNull = 1UL,
    /// <summary>
    /// 6 is bits 1 and 2, a two-bit field shifted by 1. For example, a state of 4 gives (4 &amp; 6)
    /// &gt;&gt; 1 = 2.
    /// </summary>
    CellHasCollection = 6UL,
    CellCollectionTrans = 1UL,
    /// <summary>
    /// A single bit, 3, with no shift partner, read as a flag.
    /// </summary>
    CellHasConveyer = 8UL,
    /// <summary>
    /// 48 is bits 4 and 5 and AdditionUpTrans is 4, so this field holds 0 to 3.
    /// </summary>
    AdditionUp = 48UL,
    AdditionUpTrans = 4UL,
    /// <summary>
    /// 192 is bits 6 and 7. CellPretzelTrans is 6, the same number as CellHasCollection, so those
    /// two names share a value as well.
    /// </summary>
    CellPretzelHP = 192UL,
    CellPretzelTrans = 6UL,
    /// <summary>
    /// 65280 is 0xFF00, bits 8 to 15. For example, state 0x0300 gives (0x0300 &amp; 0xFF00)
    /// &gt;&gt; 8 = 3, and the field can hold 0 to 255.
    /// </summary>
    ElementType = 65280UL,
    ElementTypeTrans = 8UL,
    /// <summary>
    /// 983040 is 0xF0000, bits 16 to 19, with a shift of 16, so the field holds 0 to 15.
    /// </summary>
    ElementColor = 983040UL,
    ElementColorTrans = 16UL,
    /// <summary>
    /// 15728640 is 0xF00000, bits 20 to 23, with a shift of 20.
    /// </summary>
    ElementSubType = 15728640UL,
    ElementSubTypeTrans = 20UL,
    /// <summary>
    /// 117440512 is 0x7000000, bits 24 to 26, a three-bit field shifted by 24, so it holds 0 to 7.
    /// </summary>
    CellContainerHP = 117440512UL,
    CellContainerHPTrans = 24UL,
    /// <summary>
    /// Bit 27, with no shift partner.
    /// </summary>
    CellHasChain = 134217728UL,
    /// <summary>
    /// 805306368 is 0x30000000, bits 28 and 29, with a shift of 28, so the field holds 0 to 3.
    /// </summary>
    CellIceBlockHP = 805306368UL,
    CellIceBlockTrans = 28UL,
    /// <summary>
    /// 0xFFFFFFFF covers bits 0 to 31, including bits 30 and 31, which no named field uses.
    /// </summary>
    All = 4294967295UL,
};
/// <summary>
/// Most values are pinned with gaps: 4 and 7 to 9 are unnamed, and only Cross_Striped, Cross_Cross
/// and Color_Fish to Color_Striped follow on implicitly. The numbers, not the declaration order,
/// define each member.
/// </summary>
public enum SwapType {
    None,
    Square_Normal,
    Striped_Normal,
    Cross_Normal,
    Normal = 5,
    Fish_Fish,
    Striped_Fish = 10,
    Striped_Striped = 12,
    Square_Fish = 18,
    Square_Square = 20,
    Square_Striped = 24,
    Cross_Square = 26,
    Cross_Striped,
    Cross_Cross,
    Color = 33,
    Color_Fish,
    Color_Square,
    Color_Striped,
    Color_Cross = 41,
    Color_Color = 48,
    Dye = 65,
    Dye_Fish,
    Dye_Striped = 68,
    Dye_Square = 72,
    Dye_Color = 80,
    Dye_Dye = 96,
};
public enum SwearWordsConfigEnumsFileEnum {
    SwearWords,
};
/// <summary>
/// Numbering starts at 1 (StartProp) and ends at BeachActivityEnergy = 9, so 0 has no name.
/// </summary>
public enum SysteItemType {
    StartProp = 1,
    Prop,
    Energy,
    UnlimitEnergy,
    Diamond,
    Star,
    Skin,
    AutoStartProp,
    BeachActivityEnergy,
};
public enum TOTUR_UNMASKED_OBJECT {
    Targets,
    Moves,
    Other,
};
[Serializable]
public struct TargetItem {
    public ItemType type;
    public int subType;
    public ElementColor color;
    public int numReq;
    public int numElim;
}
/// <summary>
/// The values run implicitly from None 0 to Umbrella 20.
/// </summary>
public enum TargetType {
    None,
    Jelly,
    Bomb,
    Fish,
    Bottle,
    Waffle,
    Gift,
    BearBobble,
    Mob,
    FlyMob,
    CupCake,
    Bear,
    Mice,
    Envelope,
    Antique,
    EndlessWall,
    Button,
    Alternater,
    MusicNote,
    Clock,
    Umbrella,
    /// <summary>
    /// The pins 21 and 22 equal what implicit numbering would already give. They do, however, fix
    /// Tile and Table if a member is added above them. TrainCarriage ends at 28.
    /// </summary>
    Tile = 21,
    Table = 22,
    Door,
    Statue,
    Lamp,
    Telephone,
    CuckooClock,
    MarkedJelly,
    TrainCarriage,
};
[Serializable]
public enum TaskStatus {
    Unactive,
    Active,
    Build,
    Finish,
};
/// <summary>
/// Declares a paired Begin and End with no arguments or results. The interface itself does not
/// enforce calling them in any order.
/// </summary>
public interface ToturialedObjInterface {
    void Begin();
    void End();
};
public enum ToyCarActivityConfigEnumsFileEnum {
    ToyCarActivityCommonConf,
    ToyCarActivityPlayerGroup,
    ToyCarActivityNPCGroup,
    ToyCarActivityPersonalAwards,
    ToyCarActivityTeamAwards,
};
public enum TrackAddFiveDetailActionType {
    Buy,
    UseOneStep,
    ElimAddStepElement,
};
public enum TrackBalloonPanelActionType {
    Show,
    Play,
    Hide,
};
public enum TrackBalloonPanelOpenType {
    Auto,
    Manual,
};
public enum TrackEasterDayGetEggType {
    Level,
    Map,
};
public enum TrackEasterDayPanelActionType {
    Show,
    Play,
    Hide,
};
public enum TrackEasterDayPanelOpenType {
    Auto,
    Manual,
};
public enum TrackFoodTruckPanelActionType {
    Show,
    Play,
    Hide,
};
public enum TrackFoodTruckPanelOpenType {
    Auto,
    Manual,
};
public enum TrackGotSource {
    none,
    Cheat,
    MailMt,
    MailSend,
    MailLocal,
    FacebookConnect,
    FacebookAccept,
    PropBuyBox,
    IAP,
    TaskCompleteGift,
    LevelReward,
    PassLevel,
    DailyBonus,
    OffLine,
    OnLine,
    Recharge,
    UnLimitEnergyOver,
    LeaveLevelWithNoMoves,
    Visit,
    Edit,
    Cutscene,
    Guide,
    TaskUpdate,
    AddMoves,
    VideoAds,
    LevelEndBonus,
    EventFestivalA,
    EventEasterDayActivity,
    FoodTruckActivity,
    BalloonActivity,
    DeepLink,
    BeachPartyActivity,
    FindDucksActivity,
    ToyCarActivity,
};
public enum TutorActiveEnum {
    Map,
    Level,
};
public enum TutorConfEnumsFileEnum {
    tutoConf,
    tutoinswitchscenconf,
};
public enum TutorialManagerTiggerEventType {
    None,
    HopEnvControllerInitFinish,
    UIViewShowDone,
    TutorialFinishd,
    CutsceneFinished,
    TutorialStart,
    HopEvnControllerUpdated,
    UIViewShowStart,
    MapChangeFinished,
};
[Serializable]
public enum UIButtonStatus {
    enable,
    disenable,
    loading,
};
/// <summary>
/// Implementers report which UIHolderType they belong to, whether their cache is global, and the
/// GameObject that is cached.
/// </summary>
public interface UICacheInfo {
    UIHolderType HolderType();
    bool GlobalCache();
    GameObject CacheGameObject();
};
public enum UIHolderType {
    HUD,
    Box,
    Info,
    Effect,
};
public enum UIRewardState {
    ScreenIn,
    ScreenStill,
    ScreenOut,
    ScreenInBonus,
    ScreenStillBonus,
    ScreenOutBonus,
    ScreenInEasterDay,
    ScreenStillEasterDay,
    ScreenInFindDuck,
    ScreenStillFindDuck,
    ScreenOutFindDuck,
};
/// <summary>
/// Cheat is -1, so PropBuy takes 0 and a default value reads as PropBuy.
/// </summary>
public enum UseCashSourceType {
    Cheat = -1,
    PropBuy,
    EnergyBuy,
    AddFiveMoves,
    BuildingSpeedUp,
    ChangeSkin,
    BuyStar,
    Dailybonus,
    BeachActivityEnergyBuy,
};
/// <summary>
/// Same layout as UseCashSourceType: Cheat is -1, so Task is 0.
/// </summary>
public enum UseStarSourceType {
    Cheat = -1,
    Task,
    Dailybonus,
};
public enum UserDataDeserializeType {
    Local,
    ServerOverride,
};
public enum UserDataSerializeType {
    Local,
    ServerFull,
};
/// <summary>
/// An integer pair with public fields. A default Vector2i is (0, 0), and it is copied on
/// assignment.
/// </summary>
public struct Vector2i {
    public int x;
    public int y;
};
public enum VideoAdsEnumsFileEnum {
    VideoAdsConfig,
    VideoAdsConfig_a,
    VideoAdsConfig_b,
};
public enum VideoAdsTrackAction {
    ShowEntry,
    HideEntry,
    ClickEntry,
    BeginPlay,
    PlayFailed,
    PlayComplete,
    ClaimReward,
};
public enum VideoAdsTrackHideEntryReason {
    None,
    AdsNotOpen,
    NetworkNotReachable,
    LevelNotEnough,
    NotReady,
    Closed,
    HasPaid,
    GlobalCountEnough,
    CountEnough,
    Countdown,
    AllTaskComplete,
    TaskAnimationBlock,
    AddFiveNotFirstTime,
    InstallDayLimit,
    IsLowMemoryDevice,
};
public enum VideoAdsTrackProvider {
    Applovin,
};
public enum VideoAdsTrackSource {
    Task,
    TaskReward,
    BuildingSpeedUp,
    AddFive,
    LevelWin,
    EnergyBox,
};
public enum VisitFriendType {
    LocalRandom,
    ServerRandom,
    DefaultFriend,
    FacebookFriend,
};
[Serializable]
public enum WaffleType {
    Normal,
    Target,
};
public enum WishingTreeEnumsFileEnum {
    WishingTreeConf,
    IslandWishingTreeConf,
};
public enum tutoConfEnum {
    lv1_Match3,
    lv1_Target,
    lv2_Match4LinePowerups,
    lv2_LinePowerupsSwap,
    lv2_Match4LinePowerups2,
    lv2_LinePowerupsTap,
    lv2_Target,
    lv3_CrossBombMatch,
    lv3_CrossBombTap,
    lv3_CrossBombMatch2,
    lv3_CrossBombSwap,
    lv4_LBombMatch,
    lv4_LBombTap,
    lv4_TBombMatch,
    lv4_TBombSwap,
    lv5_RainbowPowerupsMatch,
    lv5_RainbowPowerupsSwap,
    lv5_RainbowPowerupsMatch2,
    lv6_CombiningPowerups,
    lv7_BooksMatch,
    lv7_BooksTarget,
    lv8_Moves,
    lv10_Bears1,
    lv10_Bears2,
    lv10_Bears3,
    lv10_Bears4,
    lv10_Bears5,
    lv11_SingleSpaceBreaker0,
    lv11_SingleSpaceBreaker1,
    lv11_SingleSpaceBreaker2,
    lv14_HiddenObjects,
    lv14_HiddenObjects2,
    lv20_Cups,
    lv20_Cups2,
    lv20_CupsTarget,
    lv24_Mouse,
    lv24_MouseMove,
    lv24_Mouse1,
    lv24_MouseTarget,
    lv30_Rope,
    lv42_Teleporter,
    lv42_Teleporter2,
    lv55_ExtraMoves,
    lv55_ExtraMoves2,
    lv87_Wall,
    lv101_Soap,
    lv113_Conveyor,
    lv149_ColorChangeSpace1,
    lv149_ColorChangeSpace2,
    lv149_ColorChangeSpace3,
    lv168_Mirror1,
    lv168_Mirror2,
    lv168_Mirror3,
    lv215_PurpleBox1,
    lv215_PurpleBox2,
    lv233_Ballon1,
    lv233_Ballon2,
    lv270_Stone1,
    lv270_Stone2,
    lv296_Harp1,
    lv296_Harp2,
    lv322_Safe1,
    lv322_Safe2,
    lv322_Safe3,
    lv351_Button1,
    lv351_Button2,
    lv351_Button3,
    lv400_Chandelier1,
    lv400_Chandelier2,
    lv451_Candelabra1,
    lv451_Candelabra2,
    lv451_Candelabra3,
    lv501_Firework1,
    lv501_Firework2,
    lv501_Firework3,
    lv551_Chain1,
    lv551_Chain2,
    lv601_Clock1,
    lv601_Clock2,
    lv601_Clock3,
    lv651_Umbrella1,
    lv651_Umbrella2,
    lv651_Umbrella3,
    lv651_Umbrella4,
    lv651_Umbrella5,
    lv651_Umbrella6,
    lv701_Tile1,
    lv701_Tile2,
    lv701_Tile3,
    lv751_Table1,
    lv751_Table2,
    lv751_Table3,
    lv801_Lamp1,
    lv801_Lamp2,
    lv801_Lamp3,
    lv851_Coco1,
    lv851_Coco2,
    lv851_Coco3,
    lv901_Door1,
    lv901_Door2,
    lv901_Door3,
    lv1001_Statue1,
    lv1001_Statue2,
    lv1001_Statue3,
    lv1001_Statue4,
    lv1151_Telephone1,
    lv1151_Telephone2,
    lv1151_Telephone3,
    lv1301_Cleaner1,
    lv1301_Cleaner2,
    lv1301_Cleaner3,
    lv1301_Cleaner4,
    lv1501_Sign1,
    lv1501_Sign2,
    lv1651_Curtain1,
    lv1651_Curtain2,
    lv1651_Curtain3,
    lv1651_Curtain4,
    lv1851_Carpet1,
    lv1851_Carpet2,
    lv1851_Carpet3,
    lv2171_Train1,
    lv2171_Train2,
    lv2171_Train3,
};
public enum tutoinswitchscenconfEnum {
    lv1_xiaochu1,
};
namespace CinemaDirector
{
    /// <summary>
    /// CutSceneEvent_None is 0, so a default value reads as None.
    /// </summary>
    public enum CutSceneSendEvent
    {
        CutSceneEvent_None,
        CutSceneEvent_RefreshWishingTree
    }

    /// <summary>
    /// Follows the sender-plus-arguments event signature, with CutsceneEventArgs carrying the data.
    /// </summary>
    public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

    public enum CutsceneItemGenre
    {
        ActorItem,
        AudioClipItem,
        CameraShot,
        CurveClipItem,
        GlobalItem,
        MecanimItem,
        MultiActorCurveClipItem,
        TransformItem,
        ComponentItem,
        CharacterItem
    }

    /// <summary>
    /// Get-only, so the interface exposes a track's single actor without letting callers replace
    /// it.
    /// </summary>
    public interface IActorTrack
    {
        Transform Actor
        {
            get;
        }
    }

    /// <summary>
    /// Only the getter is declared, but the returned List can still be changed by whoever receives
    /// it.
    /// </summary>
    public interface IMultiActorTrack
    {
        List<Transform> Actors
        {
            get;
        }
    }

    /// <summary>
    /// Internal, so only code in the same assembly can implement or call it. CanOptimize has a
    /// setter, so callers can switch optimisation off before Optimize runs.
    /// </summary>
    internal interface IOptimizable
    {
        bool CanOptimize { get; set; }

        void Optimize();
    }

    /// <summary>
    /// Runtime is 1 and EditMode is 2, so RuntimeAndEdit at 3 equals Runtime | EditMode
    /// numerically. Disabled is 0 and is the default.
    /// </summary>
    public enum PlaybackMode
    {
        Disabled,
        Runtime,
        EditMode,
        RuntimeAndEdit
    }

    /// <summary>
    /// None sits at 5, not 0, so a default PropertyTypeInfo is Color. Code that checks for None
    /// must compare against 5, not 0.
    /// </summary>
    public enum PropertyTypeInfo
    {
        Color,
        Double,
        Float,
        Int,
        Long,
        None,
        Quaternion,
        Vector2,
        Vector3,
        Vector4
    }

    /// <summary>
    /// Two values: Revert is 0 and is the default, and Finalize is 1.
    /// </summary>
    public enum RevertMode
    {
        Revert,
        Finalize
    }
}
