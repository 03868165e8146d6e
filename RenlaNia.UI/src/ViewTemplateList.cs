/*
 * Serializable list of view templates; each names a RectTransform and gives its view type (Screen
 * by default), preload, cache and sorting order settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenlaNia.UI
{
    [Serializable]
    public class ViewTemplateList
    {
        [SerializeField]
        private List<ViewTemplate> m_ViewTemplates;
        public List<ViewTemplate> ViewTemplates { get => m_ViewTemplates; set => m_ViewTemplates = value; }

        public ViewTemplateList()
        {
            ViewTemplates = new List<ViewTemplate>();
        }
    }

    [Serializable]
    public class ViewTemplate
    {
        public string name;
        public RectTransform value;
        public ViewType type = ViewType.Screen;
        public bool preload = false;
        public bool cache = false;
        public int sortingOrder = 0;

        public bool inspMoreOpened = false;
    }
}
