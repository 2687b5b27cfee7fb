// Stand-in for NGUI's UIPopupList: a list of item strings and the chosen one; choosing another
// value runs onChange. The popup itself is not drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string m_selectedItem;

    public string value
    {
        get { return m_selectedItem; }
        set
        {
            if (m_selectedItem == value)
                return;
            m_selectedItem = value;
            EventDelegate.Execute(onChange);
        }
    }
}
