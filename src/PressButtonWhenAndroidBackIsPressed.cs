/*
 * Enabled components sit in a shared static list sorted by order. On Escape, only the last one in
 * that list clicks its button, and nothing happens while any MyDropdown is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PressButtonWhenAndroidBackIsPressed : MonoBehaviour
{
    public int order;
    static List<PressButtonWhenAndroidBackIsPressed> precedenceList = new List<PressButtonWhenAndroidBackIsPressed>();

    void OnEnable()
    {
        precedenceList.Add(this);
        // Re-sorting on each enable keeps the highest order at the end. List.Sort is not stable,
        // so equal orders have no fixed winner.
        precedenceList.Sort((x, y) => Comparer<int>.Default.Compare(x.order, y.order));
    }

    void OnDisable()
    {
        precedenceList.Remove(this);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(MyDropdown.anyOpen)
                return;
            // Example: with orders 0 and 5 enabled, only the component with order 5 clicks its
            // button.
            if (precedenceList[precedenceList.Count - 1] != this)
                return;
            print($"Escape pressed, invoking Button(\"{name}\").onClick event");
            GetComponent<Button>().onClick.Invoke();
        }
    }
}
