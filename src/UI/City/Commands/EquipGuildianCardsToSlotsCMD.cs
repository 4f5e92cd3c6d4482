/*
 * Places guildian card views into a city's guildhall slots one at a time. Execute queues every
 * guildhall whose guildian type differs from the type its slot shows. spawnNext takes the next
 * guildhall into currentGuildhallModel and spawns a card view. The spawn callback starts a
 * coroutine that attaches the view to that guildhall's slot, waits one frame and spawns the next,
 * and the chain ends when the queue is empty.
 */
using Inventory.BuffCards;
using Inventory.Guildians.Commands;
using CoRoutine;
using DIFramework;
using World.Zones.Cities;
using UI.City;
using World.Zones.Guildhalls;
using System.Collections.Generic;

namespace UI.City.Commands
{
    public class EquipGuildianCardsToSlotsCMD
    {
        private CityModel cityModel;
        private GuildhallCollectionView guildhallCollectionView;
        private CoRoutineRunner coRoutineRunner;
        /// <summary>
        /// Created only when some slot needs a card, so a null queue means there is nothing to do.
        /// </summary>
        private Queue<GuildhallModel> guildhallModels;
        /// <summary>
        /// Shared between spawnNext and the coroutine. It stays correct because the next spawn
        /// starts only after the previous view has been attached.
        /// </summary>
        private GuildhallModel currentGuildhallModel;

        public EquipGuildianCardsToSlotsCMD(CityModel cityModel, GuildhallCollectionView guildhallCollectionView)
        {
            this.cityModel = cityModel;
            this.guildhallCollectionView = guildhallCollectionView;
            this.coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
        }

        public void Execute()
        {
            for (int i = 0; i < cityModel.GuildhallModels.Length; i++)
            {
                GuildhallModel guildhallModel = cityModel.GuildhallModels[i];
                GuildhallCardSlotView guildhallCardSlotView = guildhallCollectionView.GetGuildhallCardSlotViewByModel(guildhallModel);

                // Compared by type only, so a slot already showing the same guildian type is left
                // alone. For example, three guildhalls with two mismatched types give a queue of
                // two, spawned across at least two frames.
                if (guildhallModel.GuildianItemModel != null &&
                    guildhallCardSlotView.EquippedGuildianType != guildhallModel.GuildianItemModel.GuildianType)
                {
                    if (guildhallModels == null)
                    {
                        guildhallModels = new Queue<GuildhallModel>();
                    }

                    guildhallModels.Enqueue(guildhallModel);
                }
            }

            if (guildhallModels != null)
            {
                spawnNext();
            }
        }

        private void spawnNext()
        {
            if(guildhallModels.Count == 0)
            {
                return;
            }

            currentGuildhallModel = guildhallModels.Dequeue();

            new SpawnGuildianCardViewCMD(currentGuildhallModel.GuildianItemModel, CityUIView.RENDER_LAYER, 0,null,
                onCardSpawned).Execute();
        }

        private void onCardSpawned(ItemCardView view, Inventory.ItemModel itemModel)
        {
            coRoutineRunner.StartCoroutine(processNextOnNextFrame(view, itemModel as Inventory.Guildians.GuildianItemModel));
        }

        private System.Collections.IEnumerator processNextOnNextFrame(ItemCardView view, Inventory.Guildians.GuildianItemModel guildianItemModel)
        {
            // The slot is looked up from currentGuildhallModel, which is the guildhall dequeued
            // for this spawn.
            GuildhallCardSlotView cardSlotView = guildhallCollectionView.GetGuildhallCardSlotViewByModel(currentGuildhallModel);
            cardSlotView.SetCardView(view.gameObject, guildianItemModel.GuildianType);
            // Waiting one frame here puts each spawn on its own frame.
            yield return null;
            spawnNext();
        }
    } 
}
