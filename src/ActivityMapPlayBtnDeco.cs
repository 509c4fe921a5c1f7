/*
 * Shows one activity's sprite on the normal and bonus play buttons when
 * ActivityManager.GetIsShowLvBtnDeco names that activity. Subclasses supply the activity type and
 * the asset path.
 */
using UnityEngine;

public abstract class ActivityMapPlayBtnDeco : MonoBehaviour {
    public Transform normalBtnDeco;
    public Transform bonusBtnDeco;

    protected bool isCanShow = false;
    private Sprite _sprite;

    protected abstract ActivityType GetActivityType();

    protected abstract string GetAssetPath();

    protected virtual void Awake()
    {
        UpdateView();
    }

    public virtual void UpdateView()
    {
        isCanShow = ActivityManager.Instance.GetIsShowLvBtnDeco(GetActivityType());
        // The sprite is loaded once and cached. If the load returns null, both decorations stay
        // hidden.
        if (isCanShow && _sprite == null) {
            _sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(GetAssetPath());
            if (normalBtnDeco != null) normalBtnDeco.GetComponent<UnityEngine.UI.Image>().sprite = _sprite;
            if (bonusBtnDeco != null) bonusBtnDeco.GetComponent<UnityEngine.UI.Image>().sprite = _sprite;
            isCanShow = isCanShow && _sprite != null;
        }
        if (normalBtnDeco != null) normalBtnDeco.gameObject.SetActive(isCanShow);
        if (bonusBtnDeco != null) bonusBtnDeco.gameObject.SetActive(isCanShow);
    }
}
