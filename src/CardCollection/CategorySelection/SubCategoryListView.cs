/*
 * Keeps a pool of list entries cloned from a hidden template and hands them out through
 * AddListElem. It also enforces a single selection: when an entry is clicked, ChangeSubCategory
 * marks that entry selected, dims every other entry and raises SubCategoryChanged. An entry whose
 * GameObject is inactive counts as free and is reused before a new clone is made. All pooled
 * entries are destroyed together with the list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CardCollection.CategorySelection
{
    public class SubCategoryListView : MonoBehaviour
    {
        public event Action<SubCategoryListElemView> SubCategoryChanged;

        [SerializeField]
        private SubCategoryListElemView subCategoryListElemRef;

        /// <summary>
        /// Every entry ever instantiated, active or inactive; the inactive ones are the free pool.
        /// </summary>
        private List<SubCategoryListElemView> subCategoryListElemViews = new List<SubCategoryListElemView>();

        private void Awake()
        {
            // The template stays in the scene only as the source for Instantiate, so it is hidden
            // and never shown as an entry.
            subCategoryListElemRef.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            for (int i = 0; i < subCategoryListElemViews.Count; i++)
            {
                subCategoryListElemViews[i].Clicked -= ChangeSubCategory;
                Destroy(subCategoryListElemViews[i].gameObject);
            }

            subCategoryListElemViews.Clear();
        }

        public SubCategoryListElemView AddListElem(string id, string subCategoryName, int index, Color bgColor, Color textColor)
        {
            SubCategoryListElemView listElemView = null;

            // to limit the amount of computational power needed and limit the garbage collection to spawn/destroy, we just reuse the view and simply disable the ones that aren't in use
            for (int i = 0; i < subCategoryListElemViews.Count; i++)
            {
                if (!subCategoryListElemViews[i].gameObject.activeSelf)
                {
                    listElemView = subCategoryListElemViews[i];
                    break;
                }
            }

            // create new listElem if there aren't any unused elements to disable
            if (listElemView == null)
            {
                // Clones go under the template's parent with worldPositionStays false, so they
                // land in the same container with the template's local layout.
                listElemView = Instantiate(subCategoryListElemRef);
                subCategoryListElemViews.Add(listElemView);
                listElemView.transform.SetParent(subCategoryListElemRef.transform.parent, false);
            }

            listElemView.gameObject.SetActive(true);
            listElemView.SetData(id, subCategoryName, index, bgColor, textColor);
            // New and reused entries both start unselected, with dimmed colors and a clickable
            // button.
            listElemView.SetSelected(false);

            listElemView.Clicked += ChangeSubCategory;

            return listElemView;
        }

        /// <summary>
        /// Called from an entry's click, and public so a caller can set the starting selection. An
        /// argument that matches no entry (null included) leaves every entry unselected, but the
        /// event is still raised with it.
        /// </summary>
        public void ChangeSubCategory(SubCategoryListElemView elem)
        {
            for (int i = 0; i < subCategoryListElemViews.Count; i++)
            {
                subCategoryListElemViews[i].SetSelected(subCategoryListElemViews[i] == elem);
            }

            if (SubCategoryChanged != null)
            {
                SubCategoryChanged.Invoke(elem);
            }
        }
    }
}
