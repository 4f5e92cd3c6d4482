/*
 * Keeps a pool of guildhall slot views and matches them by index to the guildhalls of a city. The
 * serialized reference slot is the first pool entry, and further slots are cloned from it under
 * the same parent when a city needs more. SetupViews rebuilds the model-to-slot map used by
 * GetGuildhallCardSlotViewByModel and hides pooled slots that go unused.
 */
using System.Collections.Generic;
using UnityEngine;
using World.Zones.Cities;
using World.Zones.Guildhalls;

namespace UI.City
{
	public class GuildhallCollectionView : MonoBehaviour
	{
        [SerializeField] 
        private GuildhallCardSlotView guildhallCardSlotViewReference = null;

        /// <summary>
        /// Grows as needed and never shrinks; entry i serves the city's i-th guildhall.
        /// </summary>
        private List<GuildhallCardSlotView> guildhallCardSlotViewPool = new List<GuildhallCardSlotView>();
        private Dictionary<GuildhallModel, GuildhallCardSlotView> guildhallModelToSlotView = new Dictionary<GuildhallModel, GuildhallCardSlotView>();

        public void Awake()
        {
            // Putting the reference slot in the pool lets it be reused as the first slot instead
            // of sitting as an extra template.
            guildhallCardSlotViewPool.Add(guildhallCardSlotViewReference);
        }

        public List<GuildhallCardSlotView> SetupViews(CityModel cityModel)
        {
            List <GuildhallCardSlotView> slotViews = new List<GuildhallCardSlotView>();
            // The map covers only the city from the most recent SetupViews call.
            guildhallModelToSlotView.Clear();

            int i = 0;
            for (; i < cityModel.GuildhallModels.Length; i++)
            {
                GuildhallModel guildhallModel = cityModel.GuildhallModels[i];
                GuildhallCardSlotView slotView = null;

                if (i < guildhallCardSlotViewPool.Count)
                {
                    slotView = guildhallCardSlotViewPool[i];
                    slotView.gameObject.SetActive(true);
                }
                else
                {
                    slotView = Instantiate(guildhallCardSlotViewReference);
                    // Passing false keeps the clone's local layout relative to the shared parent.
                    slotView.transform.SetParent(guildhallCardSlotViewReference.transform.parent, false);
                    guildhallCardSlotViewPool.Add(slotView);
                }
                slotViews.Add(slotView);
                slotView.SetupView(guildhallModel);
                // Dictionary.Add throws if the same model appears twice in the city's array.
                guildhallModelToSlotView.Add(guildhallModel, slotView);
            }

            // Continues from the city's count. For example, a pool of 5 with 3 guildhalls
            // deactivates entries 3 and 4.
            for (; i < guildhallCardSlotViewPool.Count; i++)
            {
                guildhallCardSlotViewPool[i].gameObject.SetActive(false);
            }

            return slotViews;
        }

        public GuildhallCardSlotView GetGuildhallCardSlotViewByModel(GuildhallModel guildhallModel)
        {
            // Throws KeyNotFoundException for a model that was not in the last SetupViews call.
            return guildhallModelToSlotView[guildhallModel];
        }

        /// <summary>
        /// Clears every pooled slot, including inactive ones.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < guildhallCardSlotViewPool.Count; i++)
            {
                guildhallCardSlotViewPool[i].Clear();
            }
        }
    }
}
