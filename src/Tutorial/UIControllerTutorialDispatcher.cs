/*
 * Fires tutorial blocks when UI screens open or close, using the tutorial models and progress data
 * inherited from TutorialDispatcherBase. The constructor subscribes to the RootUIController's
 * shown and hidden events, so that controller must be registered in the container before this is
 * built. On each event, every model whose step is not yet complete and whose Param2 equals the
 * view type's integer value is checked against the matching action type and then dispatched.
 */
using UnityEngine;
using DIFramework;
using UI;
using UI.Quests;


namespace Tutorial
{
    public class UIControllerTutorialDispatcher : TutorialDispatcherBase
    {
        public override string DataResourceSubFolder
        {
            get
            {
                return "UIControllers/";
            }
        }



        public UIControllerTutorialDispatcher() : base()
        {
            AppContext.Container.GetRegisteredInstance<RootUIController>().UIViewShown += OnUIViewShown; ;
            AppContext.Container.GetRegisteredInstance<RootUIController>().UIViewHidden += OnUIViewHidden; ;
        }

        private void OnUIViewHidden(UIViewType uiViewType)
        {
            if (hasListeners())
            {
                for (int i = 0; i < TutorialActionModels.Count; i++)
                {
                    // Param2 holds a UIViewType as an int, so a model with Param2 equal to
                    // (int)UIViewType.City reacts only to the city screen.
                    if (!playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].TutorialStep) && TutorialActionModels[i].Param2 == (int)uiViewType)
                    {

                        if (TutorialActionModels[i].TutorialActionType == TutorialActionType.UIControllerClosed)
                        {
                            dispatchTutorialBlock(TutorialActionModels[i]);
                        }
               }
                   
                }
            }
        }

        private void OnUIViewShown(UIViewType uiViewType)
        {
            if (hasListeners())
            {
                for (int i = 0; i < TutorialActionModels.Count; i++)
                {
                    if (!playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].TutorialStep) && TutorialActionModels[i].Param2 == (int)uiViewType)
                    {

                        if (TutorialActionModels[i].TutorialActionType == TutorialActionType.UIControllerOpened)
                        {
                            // Param3 is an optional quest node index. A value of 0 fires
                            // regardless; any other value fires only while the QuestUIController
                            // reports that node index, which requires that controller to be
                            // registered.
                            if (TutorialActionModels[i].Param3 == 0 || (AppContext.Container.GetRegisteredInstance<QuestUIController>().GetQuestNodeIndex() == TutorialActionModels[i].Param3))
                            {
                                // running a quest blocks basically everyting else for a bit while the quest runs, the UI controller tutorial will still fire, we can handle this with QuestNodeID as optional param
                                dispatchTutorialBlock(TutorialActionModels[i]);
                            }
                        }
                    }

                }
            }
        }

    }
}
