using UnityEngine;

/// <summary>
/// The level scene's top bar. CoinReward is the coins the current level gives.
/// </summary>
public class LevelTopBar : MonoBehaviour
{
    private static LevelTopBar _current;
    public static LevelTopBar Current
    {
        get { return _current; }
    }

    private int _coinReward = 0;
    public int CoinReward
    {
        get { return _coinReward; }
        set { _coinReward = value; }
    }

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }
}
