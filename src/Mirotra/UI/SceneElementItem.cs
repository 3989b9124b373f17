/*
 * Binds one level tile's UI to level state through properties that drive child objects. The number
 * updates a label, the thumbnail sets an image sprite, Continue toggles a flag object, and
 * IsLocked switches a locked object and an unlocked object in opposite directions.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Mirotra.UI
{
    public class SceneElementItem : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the field names "Thumbnail" and
        /// "Flag".
        /// </summary>
        [FormerlySerializedAs("Thumbnail")]
        [SerializeField] private Image m_Thumbnail;
        [FormerlySerializedAs("Flag")]
        [SerializeField] private GameObject m_Flag;
        [SerializeField] private TMP_Text m_NumberText;
        public Button Button;
        [SerializeField] private GameObject Unlocked;
        [SerializeField] private GameObject Locked;
        
        [Header("Objectives")]
        [SerializeField] private Transform m_Objectives;
        [SerializeField] private Sprite m_On;
        [SerializeField] private Sprite m_Off;
        
        private RectTransform _rectTransform;
        public RectTransform rectTransform
        {
            get
            {
                // Unity's null check, so a destroyed cached transform is looked up again.
                if (!_rectTransform)
                {
                    _rectTransform = transform as RectTransform;
                }

                return _rectTransform;
            }
        }

        /// <summary>
        /// A missing Image is tolerated: get returns null and set does nothing.
        /// </summary>
        public Sprite Thumbnail
        {
            get
            {
                if (m_Thumbnail)
                {
                    return m_Thumbnail.sprite;
                }

                return null;
            }
            set
            {
                if (m_Thumbnail)
                {
                    m_Thumbnail.sprite = value;
                }
            }
        }

        /// <summary>
        /// Uses the flag's own activeSelf, so a parent's state does not affect the result; m_Flag
        /// must be assigned.
        /// </summary>
        public bool Continue
        {
            get => m_Flag.activeSelf;
            set => m_Flag.SetActive(value);
        }

        /// <summary>
        /// Stays -1 until Number is first set, and the label changes only through the setter, so it
        /// shows the prefab's text until then.
        /// </summary>
        private int _number = -1;
        
        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                m_NumberText.text = value.ToString();
            }
        }

        /// <summary>
        /// Read from Locked alone, while the setter keeps Unlocked as its opposite.
        /// </summary>
        public bool IsLocked
        {
            get => Locked.activeSelf;
            set
            {
                Locked.SetActive(value);
                Unlocked.SetActive(!value);
            }
        }

        public int ObjectivesCount
        {
            get => 0;
            set
            {
                
            }
        }

        public int CompletedObjectivesCount
        {
            get => 0;
            set
            {
                
            }
        }
    }
}
