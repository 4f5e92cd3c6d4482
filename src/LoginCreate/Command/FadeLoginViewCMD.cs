/*
 * Fades the alpha of the login view's foreground image over a set time, after an optional start
 * delay, ticking on UpdateDispatcher updates. The cancel-delay button jumps both the delay and the
 * fade to their ends. On completion the command detaches its listeners and calls the handler once.
 */
using DIFramework;
using UnityEngine;
using UpdateDispatch;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace LoginCreate.Command
{
	public class FadeLoginViewCMD
	{
		LoginCreateView loginCreateView;
		float startAlpha;
		float endAlpha;
		private float timeSec;
		private Action onCompleteHandler;
		private UpdateDispatcher updateDispatcher;
		private Color fadeColor;
		private float fadeTimeElapsed;
		private float fadeDelta;
		float startDelaySec;
		float delayElapsed;

		public FadeLoginViewCMD(LoginCreateView loginCreateView, float startAlpha, float endAlpha, float timeSec, Action onCompleteHandler, float startDelaySec = 0f)
		{
			this.loginCreateView = loginCreateView;
			// Alphas are inverted, so arguments describe how visible the view behind is: passing
			// startAlpha 0 and endAlpha 1 fades the foreground from 1 to 0.
			this.startAlpha = 1f - startAlpha;
			this.endAlpha = 1f - endAlpha;
			this.timeSec = timeSec;
			this.onCompleteHandler = onCompleteHandler;
			this.startDelaySec = startDelaySec;
			updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
		}

		public void Execute()
		{
			fadeColor = loginCreateView.ForegroundImage.color;
			fadeColor.a = startAlpha;
			loginCreateView.ForegroundImage.color = fadeColor;
			fadeTimeElapsed = 0f;
			fadeDelta = endAlpha - startAlpha;
			loginCreateView.CancelDelayButton.onClick.AddListener(onFadeCanceled);
			updateDispatcher.Updated += onUpdated;
		}

		private void onFadeCanceled()
		{
			// Setting both counters to their limits makes the next update apply the end alpha and
			// complete.
			delayElapsed = startDelaySec;
			fadeTimeElapsed = timeSec;
		}

		private void onUpdated()
		{
			if(delayElapsed < startDelaySec)
			{
				delayElapsed += Time.deltaTime;
				return;
			}

			fadeTimeElapsed += Time.deltaTime;

			// Clamping keeps normalized at most 1 and lets the exact equality check below fire;
			// with timeSec 1, startAlpha 1 and endAlpha 0, an elapsed time of 0.25 gives alpha
			// 0.75.
			if(fadeTimeElapsed > timeSec)
				fadeTimeElapsed = timeSec;

			float normalized = fadeTimeElapsed / timeSec;
			float currentAlphaValue = startAlpha + (fadeDelta * normalized);

			fadeColor.a = currentAlphaValue;
			loginCreateView.ForegroundImage.color = fadeColor;

			if(fadeTimeElapsed == timeSec)
				complete();
		}

		private void complete()
		{
			// RemoveAllListeners clears every listener on the shared cancel button, not only this
			// command's.
			loginCreateView.CancelDelayButton.onClick.RemoveAllListeners();
			updateDispatcher.Updated -= onUpdated;
			onCompleteHandler();
		}
	}
}
