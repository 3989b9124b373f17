/*
 * Wires a button to Quit. If confirmation is enabled, Quit opens a Dialog whose buttons are
 * swapped so Cancel comes first; otherwise it quits straight away. Yes reports true and quits the
 * application. Cancel reports false and moves the UI selection back to this object.
 */
using System;
using Locate;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuitScript : MonoBehaviour
{
    [SerializeField] public Button m_Button;

    [SerializeField] bool confirm = true;

    [Header("Localized Texts")]
    [SerializeField] LocalizedString
        m_Tile = new LocalizedString("CONFIRM_DIALOG"),
        m_Message = new LocalizedString("QUIT_MESSAGE"),
        m_Yes = new LocalizedString("YES"),
        m_Cancel = new LocalizedString("CANCEL");

    void Awake()
    {
        if (m_Button)
            m_Button.onClick.AddListener(Quit);
    }

    void Reset()
    {
        m_Button = GetComponent<Button>();
    }

    public void Quit()
    {
        if (confirm)
            try
            {
                // OpenDialog throws while another dialog is open; the empty catch turns that case
                // into a no-op.
                var dialog = Dialog.OpenDialog(ConfirmQuit);
                dialog.SetTitleText(m_Tile.Value).SwapButtonsOrder().SetBodyText(m_Message.Value)
                      .SetLeftText(m_Yes.Value).SetRightText(m_Cancel.Value);
            }
            catch (Exception)
            {
            }
        else
            ConfirmQuit(true);
    }

    void ConfirmQuit(bool quit)
    {
        if (quit)
            Application.Quit();
        else
        {
            var eventSystem = EventSystem.current;
            if (eventSystem)
                eventSystem.SetSelectedGameObject(gameObject);
        }
    }
}
