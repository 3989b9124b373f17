/*
 * Marked obsolete, this component only declares a button, a label and two localized strings keyed
 * for a new game or continuing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Obsolete]
public class ContinueScript : MonoBehaviour
{
    bool have;
    string checkpoint;
    bool ignore;
    [SerializeField] Button m_Button;

    [SerializeField] Text m_Label;

    [SerializeField] Locate.LocalizedString m_StartString = new Locate.LocalizedString() {Key = "NEW_GAME"};

    [SerializeField] Locate.LocalizedString m_ContinueString = new Locate.LocalizedString() {Key = "CONTINUE"};
}
