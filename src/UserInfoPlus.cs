/*
 * Fades in an overlay image after it is enabled: it stays invisible for 0.5 s, then its alpha
 * ramps up over 0.25 s. Raycasts on the image and its content are enabled only once it is fully
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class UserInfoPlus : MonoBehaviour
{
    [SerializeField]
    private Image _contentImg;

    private Image _image;
    private float _enableTime = 0;

    private float _hideTime = 0.5f;
    private float _fadeInTime = 0.25f;
    private State _state = State.Hided;

    /// <summary>
    /// Every enable restarts the sequence, so clicks are blocked again until the fade completes.
    /// </summary>
    private void OnEnable()
    {
        if(_image == null){
            _image = GetComponent<Image>();
        }
        _enableTime = 0;
        _image.color = new Color(1,1,1,0);
        _state = State.Hided;
        _image.raycastTarget = false;
        _contentImg.raycastTarget = false;
    }

    void Update()
    {
        _enableTime += Time.deltaTime;
        switch(_state){
            case State.Hided:
                if(_enableTime > _hideTime){
                    _state = State.FadingIn;
                }
                break;
            case State.FadingIn:
                if(_enableTime >= (_hideTime + _fadeInTime)){
                    _image.color = new Color(1,1,1,1);
                    _image.raycastTarget = true;
                    _contentImg.raycastTarget = true;
                    _state = State.Showing;
                }else{
                    // Alpha is the fraction of the fade elapsed. For example, at 0.6 s into the
                    // sequence it is (0.6-0.5)/0.25 = 0.4.
                    _image.color = new Color(1,1,1,(_enableTime - _hideTime)/_fadeInTime);
                }
                break;
            default:
                break;
        }
    }

    private enum State
    {
        Hided,
        FadingIn,
        Showing
    }
}
