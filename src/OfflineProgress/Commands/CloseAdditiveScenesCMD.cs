/*
 * Closes whichever additive scenes are open, judged by whether each scene's controller is
 * registered in the container, then reports completion through the handler given to the
 * constructor. Each close command runs only when its controller is present, so calling Execute
 * with no such scene open still reaches the handler.
 */
using System;
using System.Collections;
using ChestInventory;
using ChestInventory.Commands;
using CoRoutine;
using DIFramework;
using GuildianRuins;
using GuildianRuins.Commands;
using Transmute;
using Transmute.Commands;

namespace OfflineProgress.Commands
{
    public class CloseAdditiveScenesCMD
    {
        private CoRoutineRunner coroutineRunner;
        private Action onCompleteHandler;

        /// <summary>
        /// The handler is kept until the coroutine finishes and is invoked once per Execute.
        /// </summary>
        public CloseAdditiveScenesCMD(Action onCompleteHandler)
        {
            this.onCompleteHandler = onCompleteHandler;
            coroutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner> ();
        }

        public void Execute()
        {
            if (AppContext.Container.HasRegisteredInstance<TransmuteSceneController> ())
            {
                new CloseTransmuteSceneCMD().Execute ();
            }

            if (AppContext.Container.HasRegisteredInstance<GuildianRuinsSceneController> ())
            {
                new CloseGuildianRuinsSceneCMD().Execute ();
            }

            if (AppContext.Container.HasRegisteredInstance<ChestInventorySceneController> ())
            {
                new CloseChestInventorySceneCMD().Execute ();
            }

            if (AppContext.Container.HasRegisteredInstance<Theatre.TheatreSceneController> ())
            {
                new Theatre.Commands.CloseTheatreSceneCMD().Execute ();
            }

            //must wait for frame for the CloseTransmuteSceneCMD/CloseGuildianRuinsSceneCMD to process
            coroutineRunner.StartCoroutine (OnAdditiveScensClosed ());
        }

        private IEnumerator OnAdditiveScensClosed()
        {
            // The handler runs one frame after Execute returns, never during it, so code following
            // Execute runs before the handler does.
            yield return null;
            onCompleteHandler.Invoke();
        }
    }
}
