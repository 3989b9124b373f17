/*
 * A modal dialog with a title bar, body text and two buttons, set up through chained setters that
 * each return the same dialog. OpenDialog instantiates a template, or a prefab loaded once from
 * Resources, and records it in a static field so only one can be open. A button click passes true
 * for left or false for right to the stored callback. The dialog then either fires the animator's
 * "Close" trigger or destroys itself at once.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
    static Dialog dialogCurrentOpened;
    static Dialog dialogPrefab = null;

    [SerializeField] GameObject m_Titlebar;

    [SerializeField] TMP_Text m_Title;

    [SerializeField] TMP_Text m_BodyText;

    [SerializeField] Button m_Left;

    [SerializeField] Button m_Right;

    [NotEditable(NotEditableIn.All)]
    [SerializeField] TMP_Text m_LeftText;

    [NotEditable(NotEditableIn.All)]
    [SerializeField] TMP_Text m_RightText;

    Action<bool> m_ResultCallback;

    void Start()
    {
        m_Left.onClick.AddListener(() => Result(true));
        m_Right.onClick.AddListener(() => Result(false));
    }

    /// <summary>
    /// Runs in the editor and caches the text component under each button, so the text setters need
    /// the buttons assigned.
    /// </summary>
    void OnValidate()
    {
        m_LeftText = m_Left ? m_Left.GetComponentInChildren<TMP_Text>() : null;
        m_RightText = m_Right ? m_Right.GetComponentInChildren<TMP_Text>() : null;
    }

    void Result(bool isLeft)
    {
        if (!(m_ResultCallback is null))
            m_ResultCallback(isLeft);
        // The callback runs before closing. With an animator, this code does not destroy the
        // object itself.
        var animator = GetComponent<Animator>();
        if (animator)
            animator.SetTrigger("Close");
        else
            Close();
    }

    public Dialog SetTitlebarActive(bool active)
    {
        m_Titlebar.SetActive(active);
        return this;
    }

    public Dialog SetTitleText(string text)
    {
        m_Title.text = text;
        return this;
    }

    public Dialog SetBodyText(string text)
    {
        m_BodyText.text = text;
        return this;
    }

    public Dialog SwapButtonsOrder()
    {
        // Moving the right button to the first sibling puts it ahead of the left button in any
        // layout group. The click results stay the same: left still reports true.
        m_Right.transform.SetAsFirstSibling();
        return this;
    }

    public Dialog SetRightText(string text)
    {
        m_RightText.text = text;
        return this;
    }

    public Dialog SetLeftText(string text)
    {
        m_LeftText.text = text;
        return this;
    }

    public Dialog SetRightActive(bool active)
    {
        if (m_Right)
        {
            m_Right.gameObject.SetActive(active);
            // Showing or hiding a button changes its size inside the layout, so the layout is
            // marked for a rebuild.
            LayoutRebuilder.MarkLayoutForRebuild(m_Right.transform as RectTransform);
        }

        return this;
    }

    public static Dialog OpenDialog(Dialog template, System.Action<bool> resultCallback)
    {
        // The opened dialog is kept below; once closed it is destroyed, so the guard lets the next
        // one open.
        if(dialogCurrentOpened)
            throw new System.InvalidOperationException($"You can't open two dialogs at the same time");

        var dialog = Instantiate(template);
        dialog.name = template.name;
        dialog.m_ResultCallback = resultCallback;
        dialogCurrentOpened = dialog;
        return dialog;
    }

    public static Dialog OpenDialog(System.Action<bool> resultCallback)
    {
        // The prefab is loaded on the first call only and then reused from the static field.
        if (!dialogPrefab)
            dialogPrefab = Resources.Load<Dialog>("Dialog");
        return OpenDialog(dialogPrefab, resultCallback);
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
