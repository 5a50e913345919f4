/*
 * Text entry that runs one bound command both when input is completed and when the field loses
 * focus. It also carries bindable border, tint and corner-radius settings, which this class only
 * stores and does not draw. Its height request is fixed per platform when the entry is built.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class ExtendedBorderEntry : Entry
	{
		public ExtendedBorderEntry ()
		{
			// Both handlers pass null as the command parameter and do nothing when no command is
			// bound. A bound command should therefore not depend on a parameter.
			Completed += (sender, e) => {
				if (EntryCompletedCommand != null) {
					EntryCompletedCommand.Execute (null);
				}
			};
			// Leaving the field also runs the command, so edits made without pressing return still
			// reach it.
			Unfocused += (sender, e) => {
				if (EntryCompletedCommand != null) {
					EntryCompletedCommand.Execute (null);
				}
			};
			// Android gets 43 units and every other platform 33.
			if (Device.RuntimePlatform == Device.Android) {
				HeightRequest = 43;
			} else {
				HeightRequest = 33;
			}
		}

		/// <summary>
		/// The default of null makes both handlers above skip until a command is bound.
		/// </summary>
		public static readonly BindableProperty EntryCompletedCommandProperty =
			BindableProperty.Create (
			 propertyName: nameof (EntryCompletedCommand),
			 returnType: typeof (ICommand),
			 declaringType: typeof (ExtendedBorderEntry),
			 defaultValue: null
			);

		public ICommand EntryCompletedCommand {
			get { return (ICommand)GetValue (EntryCompletedCommandProperty); }
			set { SetValue (EntryCompletedCommandProperty, value); }
		}

		public static readonly BindableProperty HasBorderProperty =
			BindableProperty.Create (
			 propertyName: nameof (HasBorder),
			 returnType: typeof (bool),
			 declaringType: typeof (ExtendedBorderEntry),
			 defaultValue: false
			);

		public bool HasBorder
		{
			get { return (bool)GetValue (HasBorderProperty); }
			set { SetValue (HasBorderProperty, value); }
		}

		public static readonly BindableProperty BorderColorProperty =
			BindableProperty.Create (
			 propertyName: nameof (BorderColor),
			 returnType: typeof (Color),
			 declaringType: typeof (ExtendedBorderEntry),
			 defaultValue: new Color ()
			);

		public Color BorderColor
		{
			get { return (Color)GetValue (BorderColorProperty); }
			set { SetValue (BorderColorProperty, value); }
		}

		public static readonly BindableProperty TintColorProperty =
			BindableProperty.Create (
			 propertyName: nameof (TintColor),
			 returnType: typeof (Color),
			 declaringType: typeof (ExtendedBorderEntry),
			 defaultValue: new Color ()
			);

		public Color TintColor
		{
			get { return (Color)GetValue (TintColorProperty); }
			set { SetValue (TintColorProperty, value); }
		}

		/// <summary>
		/// The default is converted to float because it must match the float return type the getter
		/// casts to; the resulting value is 0.
		/// </summary>
		public static readonly BindableProperty CornerRadiusProperty =
			BindableProperty.Create (
			 propertyName: nameof (CornerRadius),
			 returnType: typeof (float),
			 declaringType: typeof (ExtendedBorderEntry),
			 defaultValue: Convert.ToSingle(0)
			);

		public float CornerRadius
		{
			get { return (float)GetValue (CornerRadiusProperty); }
			set { SetValue (CornerRadiusProperty, value); }
		}
	}
}
