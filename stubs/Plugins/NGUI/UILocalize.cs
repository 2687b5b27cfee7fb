// Stand-in for NGUI's UILocalize: gives the label on its object the localized text of `key` when it
// starts, when it is enabled again, and when a new table is set (Localization.Set). A disabled
// one leaves the label's text alone.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
    public string key;

    bool m_started;

    void OnEnable()
    {
        if (m_started)
            OnLocalize();
    }

    void Start()
    {
        m_started = true;
        OnLocalize();
    }

    internal void OnLocalize()
    {
        if (string.IsNullOrEmpty(key))
            return;
        UILabel label = GetComponent<UILabel>();
        if (label != null)
            label.text = Localization.Get(key);
    }
}
