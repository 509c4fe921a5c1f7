using UnityEngine;

/// <summary>
/// The map's camera: whether the player may drag or zoom it, its zoom and what it looks at.
/// </summary>
public class MapCamera : MonoBehaviour
{
    public const float DEFAULT_ORTHOGRAPHIC_SIZE = 10f;

    private bool _operable = false;
    public bool Operable
    {
        get { return _operable; }
        set { _operable = value; }
    }

    private float _orthographicSize = DEFAULT_ORTHOGRAPHIC_SIZE;
    public float OrthographicSize
    {
        get { return _orthographicSize; }
    }

    private Vector3 _viewPosition;
    public Vector3 ViewPoint
    {
        get { return _viewPosition; }
    }

    public void SetOrthographicSizeToDefault()
    {
        _orthographicSize = DEFAULT_ORTHOGRAPHIC_SIZE;
    }

    /// <summary>
    /// Looks at position. A negative size keeps the current zoom.
    /// </summary>
    public void ViewPosition(Vector3 position, int size)
    {
        _viewPosition = position;
        if (size >= 0)
        {
            _orthographicSize = size;
        }
    }

    public void ViewViewPoint(Transform viewPoint)
    {
        if (viewPoint != null)
        {
            ViewPosition(viewPoint.position, -1);
        }
    }
}
