/*
 * Fades the triggering element to half opacity, then almost transparent, each step lasting the
 * shared animation duration.
 */
using System;
using MagnuM.ProjConstants;
using Xamarin.Forms;

namespace MagnuM.Actions
{
	public sealed class FadeAction : TriggerAction<VisualElement>
	{
		protected override async void Invoke(VisualElement sender)
		{
			await sender.FadeTo(0.5, AppConstants.ANIMATION_DURATION);
			await sender.FadeTo(0.05, AppConstants.ANIMATION_DURATION);
		}
	}
}
