using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One car on the race track of the toy car main panel. Show sets its score and where it should
/// stand; StartRace drives it there along the track's x axis.
/// </summary>
public class ToyCarRacingActivityCar : MonoBehaviour
{
    /// <summary>
    /// The car's number, 1 to 5, matching the player's carId.
    /// </summary>
    public int id;
    public Text scoreLabel;

    private float _targetX;

    public void Show(int score, float x)
    {
        scoreLabel.text = score.ToString();
        _targetX = x;
    }

    public void StartRace()
    {
        Vector3 position = transform.localPosition;
        transform.localPosition = new Vector3(_targetX, position.y, position.z);
    }
}
