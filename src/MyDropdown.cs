using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Dropdown that tells whether any dropdown list is showing, so other input can leave it the keys.
/// </summary>
public class MyDropdown : Dropdown
{
    static readonly HashSet<MyDropdown> opened = new HashSet<MyDropdown>();

    /// <summary>
    /// True while a MyDropdown shows its list; destroyed dropdowns do not count.
    /// </summary>
    public static bool anyOpen
    {
        get
        {
            opened.RemoveWhere(x => !x);
            return opened.Count > 0;
        }
    }

    protected override GameObject CreateDropdownList(GameObject template)
    {
        opened.Add(this);
        return base.CreateDropdownList(template);
    }

    protected override void DestroyDropdownList(GameObject dropdownList)
    {
        opened.Remove(this);
        base.DestroyDropdownList(dropdownList);
    }
}
