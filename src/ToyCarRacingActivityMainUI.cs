/*
 * Builds the event's main panel when its show effect starts. It sets head icons per car slot,
 * three personal award boxes, a progress bar split into three award segments, and car positions
 * scaled between the lowest and highest score. When the show effect ends, the cars start racing
 * and the model records the race view and the score it showed. Pending awards are then claimed one
 * at a time, each after the gift view for this activity closes.
 */
using MTUnity.Actions;
using MTUnity.Utils;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using MTUnity.UI;

public class ToyCarRacingActivityMainUI : PopupPanel
{
    public Image myHeadIcon = null;
    public Image[] headIcons = null;
    public GameObject[] playerHeadIconFrames = null;
    public ToyCarRacingActivityCar[] cars = null;
    public SkeletonGraphic[] giftBoxes = null;
    public Text[] giftNums = null;
    public GameObject[] giftChecks = null;
    public ProgressBar progressBar = null;
    public GameObject[] progressBarSeprators = null;
    public Text timeLabel = null;
    public Text scoreLabel = null;

    /// <summary>
    /// Widths of the three bar segments, which sum to 1. Segment k fills as the score moves from
    /// the previous award's score (0 for the first) to award k's score.
    /// </summary>
    private float[] awardProgresPerents = new float[]{0.185f, 0.32f, 0.495f};

    private double _lastTimeLeft;

    private ToyCarRacingActivityUserModel _userModel;

    private ToyCarRacingActivityController _controller;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        _controller = MTUnity.Singleton<ActivityManager>.Instance.GetController<ToyCarRacingActivityController>(ActivityType.ToyCarEvent);

        _userModel = MTUnity.Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
        if(_userModel == null)
        {
            this.ClosePanel();
            return;
        }

        myHeadIcon.sprite = FacebookHelper.Instance.GetUserHeadPortrait();
        
        int npcIndex = 0;
        // Slot carId-1 gets the player's picture and frame. Every other slot takes the next npcs
        // entry in order; for example, with five slots and carId 2, slot 1 is the player and slots
        // 0, 2, 3, 4 get npcs[0]..npcs[3].
        for (int i = 0; i < this.headIcons.Length; i++)
        {
            if (i == _userModel.carId - 1)
            {
                this.headIcons[i].sprite = myHeadIcon.sprite;
                this.playerHeadIconFrames[i].SetActive(true);
            }
            else
            {
                this.headIcons[i].sprite
                    = MTUnity.Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(_userModel.npcs[npcIndex].headPicPath);
                this.playerHeadIconFrames[i].SetActive(false);
                npcIndex++;
            }
        }

        // Three awards are read, so personalAwardConfs, awardsGotLog and the gift arrays need at
        // least three entries. A Got box loops "strike"; GotFinished shows the check.
        for(int i = 0; i < 3; i ++)
        {
            giftNums[i].text = _userModel.personalAwardConfs[i].score.ToString();
            giftChecks[i].SetActive(_userModel.awardsGotLog[i] == ToyCarRacingActivityUserModel.GotLogStatus.GotFinished);

            if(_userModel.awardsGotLog[i] == ToyCarRacingActivityUserModel.GotLogStatus.Got)
            {
                giftBoxes[i].AnimationState.SetAnimation(0, "strike", true);
            }
            else
            {
                giftBoxes[i].AnimationState.SetAnimation(0, "still1", true);
            }
        }

        // Example with award scores 100, 300, 600 and a score of 200: the second branch applies,
        // addValue = (200-100)/(300-100) = 0.5, and the value is 0.185 + 0.32*0.5 = 0.345. Scores
        // above 600 fill the bar.
        if (_userModel.score <= _userModel.personalAwardConfs[0].score)
        {
            progressBar.SetValueImmedia(awardProgresPerents[0] * _userModel.score / _userModel.personalAwardConfs[0].score);
        }
        else if(_userModel.score <= _userModel.personalAwardConfs[1].score)
        {
            float addValue = ((_userModel.score - _userModel.personalAwardConfs[0].score) / (float)(_userModel.personalAwardConfs[1].score - _userModel.personalAwardConfs[0].score));

            progressBar.SetValueImmedia(awardProgresPerents[0] + awardProgresPerents[1] * addValue);
        }
        else if (_userModel.score <= _userModel.personalAwardConfs[2].score)
        {
            float addValue = ((_userModel.score - _userModel.personalAwardConfs[1].score) / (float)(_userModel.personalAwardConfs[2].score - _userModel.personalAwardConfs[1].score));

            progressBar.SetValueImmedia(awardProgresPerents[0] + awardProgresPerents[1] + awardProgresPerents[2] * addValue);
        }
        else
        {
            progressBar.SetValueImmedia(1f);
        }

        // Only the first two separators are driven; each turns on once its award's log status is
        // above its zero value.
        progressBarSeprators[0].SetActive(_userModel.awardsGotLog[0] > 0);
        progressBarSeprators[1].SetActive(_userModel.awardsGotLog[1] > 0);

        scoreLabel.text = _userModel.score.ToString();

        // NPC scores are refreshed before the track range is computed from them.
        _userModel.RefreshNPCs();

        int maxScore = _userModel.score;
        int minScore = _userModel.score;
        foreach (var npc in _userModel.npcs)
        {
            minScore = Mathf.Min(minScore, npc.score);
            maxScore = Mathf.Max(maxScore, npc.score);
        }

        const float startXOfTrack = 350;
        const float lenOfTrack = 300;
        // midScore uses integer division, and positions are 350 + (score - mid)/(max - mid) * 300.
        // Example: scores 0 and 100 give mid 50, so the leader sits at 650 and the last car at 50.
        // On a full tie, cars sit at 350 if the tie is at 0, otherwise at 500.
        int midScore = (maxScore + minScore) / 2;

        npcIndex = 0;
        float xOfCar = 0;
        int scoreOfCar = 0;
        int rankOfCar = 0;
        // The player's car is matched by id; NPC entries are taken in the order of the cars array,
        // skipping the player's car.
        foreach (var car in cars)
        {
            if (car.id == _userModel.carId)
            {
                scoreOfCar = _userModel.score;
                rankOfCar = _userModel.rank;
            }
            else
            {
                scoreOfCar = _userModel.npcs[npcIndex].score;
                rankOfCar = _userModel.npcs[npcIndex].rank;
                npcIndex++;
            }

            if (minScore == maxScore)
            {
                if (maxScore == 0)
                {
                    xOfCar = startXOfTrack;
                }
                else
                {
                    xOfCar = 500;
                }
            }
            else
            {
                xOfCar = startXOfTrack + (scoreOfCar - midScore) / (float)(maxScore - midScore) * lenOfTrack;
            }

            car.Show(scoreOfCar, xOfCar);
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        foreach(var car in cars)
        {
            car.StartRace();
        }

        _userModel.isMainUIRaceStarted = true;
        _userModel.lastMainUIShowScore = _userModel.score;

        CheckSendAwards();
    }

    private void CheckSendAwards()
    {
        // Each pass claims at most one award. On the first award the controller sends, it
        // subscribes to the gift view close event and stops. OnGotAwards unsubscribes and runs
        // another pass, so awards are handed out one after another.
        for (int i = 0; i < 3; i++)
        {
            if (CheckSendAwards(i, giftBoxes[i].transform))
            {
                MTUnity.EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnGotAwards);
                break;
            }
        }
    }

    private void OnGotAwards(RewardBoxSourceType sourceType)
    {
        if (sourceType == RewardBoxSourceType.ToyCarActivity)
        {
            MTUnity.EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnGotAwards);

            CheckSendAwards();
        }
    }

    private bool CheckSendAwards(int index, Transform giftBoxStartContainer)
    {
        if (_controller != null && _controller.CheckSendAwards(index, giftBoxStartContainer))
        {
            // On success the box shows its check and returns to the still animation.
            this.giftChecks[index].SetActive(true);
            this.giftBoxes[index].AnimationState.SetAnimation(0, "still1", true);
            return true;
        }
        return false;
    }

    public void OnCloseBtnClicked()
    {
        this.ClosePanel();
    }

    private void Update()
    {
        if (timeLabel != null && _userModel != null && _lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideToyCarRacingActivityMainUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        this.ClosePanel();
        return true;
    }
}
