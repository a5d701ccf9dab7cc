/*
 * Hides all items of the attached Panorama while the user is manipulating it and shows them again
 * when the gesture ends. OnAttached and OnDetaching add and remove the same two handlers, so after
 * detaching the panorama's opacity is no longer changed.
 */
using System.Windows.Interactivity;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace AppMarket.Views.Behaviors
{
	public class PanoramaBehavior : Behavior<Panorama>
	{
		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.ManipulationDelta += AssociatedObject_ManipulationDelta;
			AssociatedObject.ManipulationCompleted += AssociatedObject_ManipulationCompleted;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.ManipulationDelta -= AssociatedObject_ManipulationDelta;
			AssociatedObject.ManipulationCompleted -= AssociatedObject_ManipulationCompleted;
		}

		void AssociatedObject_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
		{
			foreach (PanoramaItem item in AssociatedObject.Items)
			{
				item.Opacity = 1;
			}
		}

		void AssociatedObject_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
		{
			// Runs on every delta, so opacity is set to zero again and again throughout the drag.
			foreach (PanoramaItem item in AssociatedObject.Items)
			{
				item.Opacity = 0;
			}
		}
	}
} 
