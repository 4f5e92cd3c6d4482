/*
 * Simulates showing an ad: Execute starts a coroutine on the shared CoRoutineRunner that waits 3
 * seconds and then calls the handler with the success value given to the constructor.
 */
using System;
using UnityEngine;
using DIFramework;
using System.Collections;
using CoRoutine;

namespace Theatre.Commands
{
    public class MockShowAdCMD
    {
        private const float CALLBACK_DELAY_SEC = 3f;

        private bool success;
        private Action<bool> onCompleteHandler;        

        public MockShowAdCMD(bool success, Action<bool> onCompleteHandler)
        {
            this.success = success;
            this.onCompleteHandler = onCompleteHandler;
        }

        public void Execute()
        {
            CoRoutineRunner coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
            coRoutineRunner.StartCoroutine(callHandlerAfterDelay());
        }

        private IEnumerator callHandlerAfterDelay()
        {
            // WaitForSeconds uses scaled time, so a Time.timeScale of 0 holds back the callback.
            yield return new WaitForSeconds(CALLBACK_DELAY_SEC);
            onCompleteHandler(success);
        }
    }
}
