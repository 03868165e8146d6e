using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RenlaNia.UI
{
    /// <summary>
    /// A standard list item view has background image and caption text.
    /// Background image color changes when item is selected
    /// </summary>
    public class UIListItemViewStandard : UIListView.UIListItemViewBase
    {

        [SerializeField] private Image m_BgImage;
        public Image BgImage
        {
            get { return m_BgImage; }
            set { m_BgImage = value; }
        }

        [SerializeField] private Text m_CaptionText;
        public Text CaptionText
        {
            get { return m_CaptionText; }
            set { m_CaptionText = value; }
        }

        [SerializeField] private Sprite m_BgSprite;
        public Sprite BgSprite
        {
            get { return m_BgSprite; }
            set { m_BgSprite = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            // This runs before any selection change, so the image shows the serialized sprite from
            // the start. Like the handlers below, it skips an unassigned m_BgImage.
            if (m_BgImage != null)
                m_BgImage.sprite = m_BgSprite;
        }

        private void OnItemSelect()
        {
            if (m_BgImage != null)
            {
                // Warm highlight tint, RGB (244, 231, 180) out of 255.
                Color color = new Color(244f / 255f, 231f / 255f, 180f / 255f);
                m_BgImage.color = color;
            }
        }

        private void OnItemDeselect()
        {
            if (m_BgImage != null)
            {
                // White leaves the sprite's own colours unchanged, which undoes the selection
                // tint.
                Color color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
                m_BgImage.color = color;
            }
        }

        /// <summary>
        /// Override to update new value when data property is changed
        /// </summary>
        /// <param name="key"></param>
        /// <param name="newValue"></param>
        /// <param name="oldValue"></param>
        protected override void OnDataPropertyChanged(string key, object newValue, object oldValue)
        {
            base.OnDataPropertyChanged(key, newValue, oldValue);
            // Only the "caption" key refreshes the text. Other property changes are left to the
            // base class.
            if (key == "caption")
            {
                if (m_CaptionText != null)
                    m_CaptionText.text = Data.Caption;
            }
        }

        /// <summary>
        /// Implement to change UI when commit data
        /// </summary>
        /// <param name="item"></param>
        protected override void OnCommitData(UIListView.ListItem item)
        {
            base.OnCommitData(item);
            if (Data != null)
            {
                if (m_CaptionText != null)
                    m_CaptionText.text = Data.Caption;

                // This runs on every commit, so a reused row picks up the new item's interactable
                // state.
                interactable = Data.Interactable;
            }
        }
    }
}
