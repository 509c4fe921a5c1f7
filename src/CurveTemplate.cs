using System;
using UnityEngine;

/// <summary>
/// Moves target along a curve described by info once isExecute is set: after info.delay seconds
/// the target's local position goes by (distanceX, distanceY) over info.duration seconds. A single
/// run then stops and calls endCallBack; a looping run starts over from where it began and never
/// ends by itself. Setting isExecute to false stops the run where it is. A template object made
/// on its own for one run (AssetUtility.CreateCurveTemplate) is destroyed when the run ends.
/// </summary>
public class CurveTemplate : MonoBehaviour
{
    public CurveTemplateInfo info = new CurveTemplateInfo();
    public Action endCallBack;

    private Transform _target;
    private bool _isExecute;
    private float _elapsed;
    private Vector3 _startPosition;

    public Transform target
    {
        get { return _target; }
        set { _target = value; }
    }

    public bool isExecute
    {
        get { return _isExecute; }
        set
        {
            if (value && !_isExecute)
            {
                _elapsed = 0f;
                if (_target == null)
                {
                    _target = transform;
                }
                _startPosition = _target.localPosition;
            }
            _isExecute = value;
        }
    }

    private void Update()
    {
        if (!_isExecute)
        {
            return;
        }
        if (_target == null)
        {
            _isExecute = false;
            return;
        }
        _elapsed += Time.deltaTime;
        float moveTime = _elapsed - info.delay;
        if (moveTime < 0f)
        {
            return;
        }
        Vector3 distance = new Vector3(info.distanceX, info.distanceY, 0f);
        if (moveTime < info.duration)
        {
            _target.localPosition = _startPosition + distance * (moveTime / info.duration);
            return;
        }
        if (info.loop)
        {
            _target.localPosition = _startPosition;
            _elapsed = info.delay;
            return;
        }
        _target.localPosition = _startPosition + distance;
        _isExecute = false;
        if (endCallBack != null)
        {
            endCallBack();
        }
        // A template made on its own (a root object) to move something else is used up.
        if (transform.parent == null && _target != transform && !_isExecute)
        {
            Destroy(gameObject);
        }
    }
}
