using MTUnity.Utils;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Settings of a reward box prefab: its Spine animation, the still image shown before it opens,
/// the curve that carries it into the gift view, where the reward items start from, and which
/// reward it holds. A box whose prefab sets no source type takes the one the RewardBoxConfig data
/// table gives for its prefab name.
/// </summary>
public class RewardBoxConfig : MonoBehaviour
{
    public SkeletonGraphic anim;
    public GameObject image;
    public CurveTemplate curve;
    public Transform rewardItemMoveBeginPos;

    [SerializeField]
    private RewardBoxSourceType _sourceType = RewardBoxSourceType.None;

    public RewardBoxSourceType sourceType
    {
        get
        {
            if (_sourceType == RewardBoxSourceType.None)
            {
                _sourceType = SourceTypeOfPrefab(gameObject.name);
            }
            return _sourceType;
        }
    }

    /// <summary>
    /// Sends the box along its curve from where it is now.
    /// </summary>
    public void SetupCurveAndExcude()
    {
        if (curve == null)
        {
            return;
        }
        curve.target = transform;
        curve.isExecute = true;
    }

    public void ShowAnimation()
    {
        if (image != null)
        {
            image.SetActive(false);
        }
        if (anim != null)
        {
            anim.gameObject.SetActive(true);
        }
    }

    public void ShowImage()
    {
        if (image != null)
        {
            image.SetActive(true);
        }
    }

    /// <summary>
    /// Puts the box's Spine back on its normal material after the flight's glow; nothing is drawn
    /// here, so there is nothing to switch.
    /// </summary>
    public void UseDefaultMat()
    {
    }

    private static RewardBoxSourceType SourceTypeOfPrefab(string objectName)
    {
        string prefabName = objectName.Replace("(Clone)", string.Empty).Trim();
        MTJSONObject table = GameData.Load("RewardBoxConfig");
        if (table == null)
        {
            return RewardBoxSourceType.None;
        }
        string typeName = table.GetString(prefabName, string.Empty);
        if (string.IsNullOrEmpty(typeName) || !System.Enum.IsDefined(typeof(RewardBoxSourceType), typeName))
        {
            return RewardBoxSourceType.None;
        }
        return (RewardBoxSourceType)System.Enum.Parse(typeof(RewardBoxSourceType), typeName);
    }
}
