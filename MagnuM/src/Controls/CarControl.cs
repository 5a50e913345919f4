/*
 * Draws a car as a stack of layered SVG image states and keeps their visibility and animation in
 * step with nine boolean bindable properties. The constructor fills the inherited Images list in
 * the order fixed by the index constants. It then shows the all-false look through DefaultState
 * and hooks SizeChanged to record the control's first bounds. Whenever one of the nine properties
 * changes, OnPropertyChanged passes its name to UpdateState, which calls a helper that toggles
 * IsVisible on single-frame layers or IsActive on multi-frame ones. Changing IsMove swaps three
 * layers for alternate assets and then re-applies the security and engine helpers so the new
 * layers follow the current flags.
 */
namespace MagnuM.Controls
{
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using AnimatedSvgImage;
    using AnimatedSvgImage.ImageStates;
    using Frame = MagnuM.Controls.AnimatedSvgImage.Frame;

    /// <summary>
    /// Relies on the inherited Images being an indexable list of IImageState whose entries can be
    /// read, toggled and replaced by index at run time, as the helpers below do.
    /// </summary>
    public class CarControl : AnimatedImage
    {
        /// <summary>
        /// Positions of each layer in Images. They must match the order of the entries built in the
        /// constructor, because every helper reaches a layer only through these numbers. For
        /// example, HEADLIGHT_INDEX 8 is the ninth entry (the headlight toggle), and
        /// DRIVER_DOOR_INDEX 9 is the toggle built from the door_left frames.
        /// </summary>
        private const int CAR_INDEX = 0;
        private const int TRUNK_INDEX = 1;
        private const int HOOD_INDEX = 2;
        private const int STOP_ENGINE_INDEX = 3;
        private const int START_ENGINE_INDEX = 4;
        private const int BLOCK_ENGINE_INDEX = 5;
        private const int CAR_LOCK_INDEX = 6;
        private const int CAR_UNLOCK_INDEX = 7;
        private const int HEADLIGHT_INDEX = 8;
        private const int DRIVER_DOOR_INDEX = 9;
        private const int PASSENGER_DOOR_INDEX = 10;

        /// <summary>
        /// All nine properties default to false and bind one way. Their names double as the string
        /// keys that UpdateState switches on, so renaming a property means changing its case label
        /// there too.
        /// </summary>
        public static readonly BindableProperty IsMoveProperty = BindableProperty.Create(
            "IsMove",
            typeof(bool),
            typeof(CarControl),
            false,
            BindingMode.OneWay);

        public static readonly BindableProperty IsOpenedTrunkProperty = BindableProperty.Create(
            "IsOpenedTrunk",
            typeof(bool),
            typeof(CarControl),
            false,
            BindingMode.OneWay);

        public static readonly BindableProperty IsOpenedHoodProperty = BindableProperty.Create(
            "IsOpenedHood",
            typeof(bool),
            typeof(CarControl),
            false,
            BindingMode.OneWay);

        public static readonly BindableProperty IsEngineTurnedOnProperty = BindableProperty.Create(
            "IsEngineTurnedOn",
            typeof(bool),
            typeof(CarControl),
            false,
            BindingMode.OneWay);

        public static readonly BindableProperty IsEngineBlockedProperty = BindableProperty.Create(
            "IsEngineBlocked",
            typeof(bool),
            typeof(CarControl),
            false,
            BindingMode.OneWay);

        public static readonly BindableProperty IsSecurityOnProperty = BindableProperty.Create(
            "IsSecurityOn",
            typeof(bool),
            typeof(CarControl),
            false,
            BindingMode.OneWay);

        public static readonly BindableProperty IsHeadlightTurnedOnProperty = BindableProperty.Create(
            "IsHeadlightTurnedOn",
            typeof(bool),
            typeof(CarControl),
            false,
            BindingMode.OneWay);

        public static readonly BindableProperty IsDriverDoorOpenedProperty = BindableProperty.Create(
            "IsDriverDoorOpened",
            typeof(bool),
            typeof(CarControl),
            false,
            BindingMode.OneWay);

        public static readonly BindableProperty IsPassengerDoorOpenedProperty = BindableProperty.Create(
            "IsPassengerDoorOpened",
            typeof(bool),
            typeof(CarControl),
            false,
            BindingMode.OneWay);

        /// <summary>
        /// Written only by CarControlSizeChanged, which also reads the stored width and height to
        /// decide whether it should keep recording.
        /// </summary>
        private double OriginalWidth
        {
            get;
            set;
        }

        private double OriginalHeight
        {
            get;
            set;
        }

        private double OriginalPositionX
        {
            get;
            set;
        }

        private double OriginalPositionY
        {
            get;
            set;
        }

        private bool IsStretchedState
        {
            get;
            set;
        }

        public CarControl()
        {
            // Eleven layers, one per index constant and in the same order. The single-frame layers
            // hold one static image. The toggle layers hold an empty_state frame followed by five
            // stepped frames. The engine layer cycles through eight frames. The numeric arguments
            // are passed straight to those state classes.
            var imageStates = new List<IImageState>
                {
                    new SingleFrameImageState(new Frame("MagnuM.Resources.Images.car.svg")),
                    new SmoothToggleImageState(
                        new List<Frame>
                        {
                            new Frame("MagnuM.Resources.Images.empty_state.svg"),
                            new Frame("MagnuM.Resources.Images.car_trunk_open_20%.svg"),
                            new Frame("MagnuM.Resources.Images.car_trunk_open_40%.svg"),
                            new Frame("MagnuM.Resources.Images.car_trunk_open_60%.svg"),
                            new Frame("MagnuM.Resources.Images.car_trunk_open_80%.svg"),
                            new Frame("MagnuM.Resources.Images.car_trunk_open_100%.svg")
                        },
                        1,
                        350),
                    new SmoothToggleImageState(
                        new List<Frame>
                        {
                            new Frame("MagnuM.Resources.Images.empty_state.svg"),
                            new Frame("MagnuM.Resources.Images.car_hood_20%.svg"),
                            new Frame("MagnuM.Resources.Images.car_hood_40%.svg"),
                            new Frame("MagnuM.Resources.Images.car_hood_60%.svg"),
                            new Frame("MagnuM.Resources.Images.car_hood_80%.svg"),
                            new Frame("MagnuM.Resources.Images.car_hood_100%.svg")
                        },
                        1,
                        350),
                    new SingleFrameImageState(new Frame("MagnuM.Resources.Images.stop_engine_0360.svg")),
                    new CyclicImageState(
                        new List<Frame>
                        {
                            new Frame("MagnuM.Resources.Images.engine_0360.svg"),
                            new Frame("MagnuM.Resources.Images.engine_45.svg"),
                            new Frame("MagnuM.Resources.Images.engine_90.svg"),
                            new Frame("MagnuM.Resources.Images.engine_135.svg"),
                            new Frame("MagnuM.Resources.Images.engine_180.svg"),
                            new Frame("MagnuM.Resources.Images.engine_225.svg"),
                            new Frame("MagnuM.Resources.Images.engine_270.svg"),
                            new Frame("MagnuM.Resources.Images.engine_315.svg")
                        },
                        800),
                    new SingleFrameImageState(new Frame("MagnuM.Resources.Images.engine_blocked.svg")),
                    new SingleFrameImageState(new Frame("MagnuM.Resources.Images.car_lock.svg")),
                    new SingleFrameImageState(new Frame("MagnuM.Resources.Images.car_unlock.svg")),
                    new SmoothToggleImageState(
                        new List<Frame>
                        {
                            new Frame("MagnuM.Resources.Images.empty_state.svg"),
                            new Frame("MagnuM.Resources.Images.car_headlights_20%.svg"),
                            new Frame("MagnuM.Resources.Images.car_headlights_40%.svg"),
                            new Frame("MagnuM.Resources.Images.car_headlights_60%.svg"),
                            new Frame("MagnuM.Resources.Images.car_headlights_80%.svg"),
                            new Frame("MagnuM.Resources.Images.car_headlights_100%.svg")
                        },
                        1,
                        250),
                    new SmoothToggleImageState(
                        new List<Frame>
                        {
                            new Frame("MagnuM.Resources.Images.empty_state.svg"),
                            new Frame("MagnuM.Resources.Images.car_door_left_20%.svg"),
                            new Frame("MagnuM.Resources.Images.car_door_left_40%.svg"),
                            new Frame("MagnuM.Resources.Images.car_door_left_60%.svg"),
                            new Frame("MagnuM.Resources.Images.car_door_left_80%.svg"),
                            new Frame("MagnuM.Resources.Images.car_door_left_100%.svg")
                        },
                        1,
                        350),
                    new SmoothToggleImageState(
                        new List<Frame>
                        {
                            new Frame("MagnuM.Resources.Images.empty_state.svg"),
                            new Frame("MagnuM.Resources.Images.car_door_right_20%.svg"),
                            new Frame("MagnuM.Resources.Images.car_door_right_40%.svg"),
                            new Frame("MagnuM.Resources.Images.car_door_right_60%.svg"),
                            new Frame("MagnuM.Resources.Images.car_door_right_80%.svg"),
                            new Frame("MagnuM.Resources.Images.car_door_right_100%.svg")
                        },
                        1,
                        350)
                };

            // DefaultState reads Images, so the list has to be assigned before it runs.
            Images = imageStates;
            DefaultState();
            SizeChanged += CarControlSizeChanged;
        }

        /// <summary>
        /// Typed wrappers over the bindable properties. Setting one to a different value raises
        /// OnPropertyChanged with its name, and that is what drives the layer updates.
        /// </summary>
        public bool IsMove
        {
            get
            {
                return (bool)GetValue(IsMoveProperty);
            }

            set
            {
                SetValue(IsMoveProperty, value);
            }
        }

        public bool IsOpenedTrunk
        {
            get
            {
                return (bool)GetValue(IsOpenedTrunkProperty);
            }

            set
            {
                SetValue(IsOpenedTrunkProperty, value);
            }
        }

        public bool IsOpenedHood
        {
            get
            {
                return (bool)GetValue(IsOpenedHoodProperty);
            }

            set
            {
                SetValue(IsOpenedHoodProperty, value);
            }
        }

        public bool IsEngineTurnedOn
        {
            get
            {
                return (bool)GetValue(IsEngineTurnedOnProperty);
            }

            set
            {
                SetValue(IsEngineTurnedOnProperty, value);
            }
        }

        public bool IsEngineBlocked
        {
            get
            {
                return (bool)GetValue(IsEngineBlockedProperty);
            }

            set
            {
                SetValue(IsEngineBlockedProperty, value);
            }
        }

        public bool IsSecurityOn
        {
            get
            {
                return (bool)GetValue(IsSecurityOnProperty);
            }

            set
            {
                SetValue(IsSecurityOnProperty, value);
            }
        }

        public bool IsHeadlightTurnedOn
        {
            get
            {
                return (bool)GetValue(IsHeadlightTurnedOnProperty);
            }

            set
            {
                SetValue(IsHeadlightTurnedOnProperty, value);
            }
        }

        public bool IsDriverDoorOpened
        {
            get
            {
                return (bool)GetValue(IsDriverDoorOpenedProperty);
            }

            set
            {
                SetValue(IsDriverDoorOpenedProperty, value);
            }
        }

        public bool IsPassengerDoorOpened
        {
            get
            {
                return (bool)GetValue(IsPassengerDoorOpenedProperty);
            }

            set
            {
                SetValue(IsPassengerDoorOpenedProperty, value);
            }
        }

        /// <summary>
        /// Sets the visuals that match every property at its default of false: the car body, the
        /// stopped-engine layer and the unlocked layer are shown, and every other layer is hidden.
        /// Because the properties start at false, no change event produces this look, so the
        /// constructor has to apply it directly.
        /// </summary>
        private void DefaultState()
        {
            // Looping over Images.Count instead of a fixed eleven means any extra layer falls into
            // the default branch and starts hidden.
            for (int i = 0; i < Images.Count; i++)
            {
                switch (i)
                {
                    case CAR_INDEX:
                    case STOP_ENGINE_INDEX:
                    case CAR_UNLOCK_INDEX:
                        Images[i].IsVisible = true;
                        break;

                    default:
                        Images[i].IsVisible = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Records X, Y, Width and Height while either stored dimension is still zero. It
        /// unsubscribes itself once the current size is positive, so later resizes leave the
        /// recorded bounds unchanged. Example: a first event with Width 320 and Height 180 stores
        /// both values and detaches the handler, so no later event reaches it.
        /// </summary>
        private void CarControlSizeChanged(object sender, EventArgs e)
        {
            if (OriginalWidth == 0 || OriginalHeight == 0)
            {
                OriginalPositionX = X;
                OriginalPositionY = Y;
                OriginalWidth = Width;
                OriginalHeight = Height;
                if (Width > 0 && Height > 0)
                {
                    SizeChanged -= CarControlSizeChanged;
                }
            }
        }

        /// <summary>
        /// Maps a property name to the helper for its layer. Both engine flags go to the same
        /// helper with both current values, because the engine layer shown depends on the pair. A
        /// name not listed here does nothing.
        /// </summary>
        private void UpdateState(string propertyName)
        {
            switch (propertyName)
            {
                case "IsMove":
                    MoveAnimation(IsMove);
                    break;

                case "IsOpenedTrunk":
                    MultiframeAnimation(TRUNK_INDEX, IsOpenedTrunk);
                    break;

                case "IsOpenedHood":
                    MultiframeAnimation(HOOD_INDEX, IsOpenedHood);
                    break;

                case "IsEngineTurnedOn":
                    EngineTurnedOnAnimation(IsEngineTurnedOn, IsEngineBlocked);
                    break;

                case "IsSecurityOn":
                    SecurityOnAnimation(IsSecurityOn);
                    break;

                case "IsEngineBlocked":
                    EngineTurnedOnAnimation(IsEngineTurnedOn, IsEngineBlocked);
                    break;

                case "IsHeadlightTurnedOn":
                    MultiframeAnimation(HEADLIGHT_INDEX, IsHeadlightTurnedOn);
                    break;

                case "IsDriverDoorOpened":
                    MultiframeAnimation(DRIVER_DOOR_INDEX, IsDriverDoorOpened);
                    break;

                case "IsPassengerDoorOpened":
                    MultiframeAnimation(PASSENGER_DOOR_INDEX, IsPassengerDoorOpened);
                    break;
            }
        }

        /// <summary>
        /// True selects the small_ variants of the blocked, lock and unlock layers; false restores
        /// the assets the constructor used.
        /// </summary>
        private void MoveAnimation(bool isMove)
        {
            if (isMove)
            {
                UpdateHorizontalCar(true);
            }
            else
            {
                UpdateHorizontalCar(false);
            }
        }

        /// <summary>
        /// Replaces the state objects at indices 5, 6 and 7 with new instances instead of changing
        /// the existing ones, so the visibility those slots had is not carried over to the new
        /// objects.
        /// </summary>
        private void UpdateHorizontalCar(bool isHorizontal)
        {
            if (isHorizontal)
            {
                Images[BLOCK_ENGINE_INDEX] = new SingleFrameImageState(
                    new Frame("MagnuM.Resources.Images.small_car_engine_blocked.svg"));

                Images[CAR_LOCK_INDEX] = new SingleFrameImageState(
                    new Frame("MagnuM.Resources.Images.small_car_lock.svg"));

                Images[CAR_UNLOCK_INDEX] = new SingleFrameImageState(
                    new Frame("MagnuM.Resources.Images.small_car_unlock.svg"));
            }
            else
            {
                Images[BLOCK_ENGINE_INDEX] = new SingleFrameImageState(
                    new Frame("MagnuM.Resources.Images.engine_blocked.svg"));

                Images[CAR_LOCK_INDEX] = new SingleFrameImageState(
                    new Frame("MagnuM.Resources.Images.car_lock.svg"));

                Images[CAR_UNLOCK_INDEX] = new SingleFrameImageState(
                    new Frame("MagnuM.Resources.Images.car_unlock.svg"));
            }

            // Re-runs SecurityOnAnimation for layers 6 and 7 and EngineTurnedOnAnimation for
            // layers 3, 4 and 5 from the current property values, which sets visibility on the
            // fresh layers. The two touch separate layers, so their order does not matter.
            // Example: with IsSecurityOn true, after the swap the small lock is shown and the
            // small unlock is hidden.
            UpdateState(IsSecurityOnProperty.PropertyName);
            UpdateState(IsEngineBlockedProperty.PropertyName);
        }

        /// <summary>
        /// Multi-frame toggle layers are driven only through IsActive. DefaultState leaves their
        /// IsVisible false and no method in this class changes it later, so how an active toggle is
        /// drawn is decided by SmoothToggleImageState.
        /// </summary>
        private void MultiframeAnimation(int animationIndex, bool isShowAnimation)
        {
            if (isShowAnimation)
            {
                Images[animationIndex].IsActive = true;
            }
            else
            {
                Images[animationIndex].IsActive = false;
            }
        }

        /// <summary>
        /// Makes exactly one of the stopped, running and blocked engine layers visible, and blocked
        /// takes precedence over running. Example: with IsEngineTurnedOn true and IsEngineBlocked
        /// true, only the blocked layer shows. Clearing IsEngineBlocked afterwards shows the
        /// running layer at index 4.
        /// </summary>
        private void EngineTurnedOnAnimation(bool isEngineTurnedOn, bool isEngineBlockedOn)
        {
            if (isEngineBlockedOn)
            {
                Images[STOP_ENGINE_INDEX].IsVisible = false;
                Images[START_ENGINE_INDEX].IsVisible = false;
                Images[BLOCK_ENGINE_INDEX].IsVisible = true;
            }
            else if (isEngineTurnedOn)
            {
                Images[STOP_ENGINE_INDEX].IsVisible = false;
                Images[START_ENGINE_INDEX].IsVisible = true;
                Images[BLOCK_ENGINE_INDEX].IsVisible = false;
            }
            else
            {
                Images[STOP_ENGINE_INDEX].IsVisible = true;
                Images[START_ENGINE_INDEX].IsVisible = false;
                Images[BLOCK_ENGINE_INDEX].IsVisible = false;
            }
        }

        /// <summary>
        /// Shows exactly one of the lock and unlock layers. It acts on whichever objects currently
        /// sit at indices 6 and 7, so after an IsMove swap it affects the small variants.
        /// </summary>
        private void SecurityOnAnimation(bool securityState)
        {
            if (securityState)
            {
                Images[CAR_LOCK_INDEX].IsVisible = true;
                Images[CAR_UNLOCK_INDEX].IsVisible = false;
            }
            else
            {
                Images[CAR_LOCK_INDEX].IsVisible = false;
                Images[CAR_UNLOCK_INDEX].IsVisible = true;
            }
        }

        /// <summary>
        /// Calls the base first so the base class's own handling runs before the layers update.
        /// Only the nine car properties are forwarded, so changes to inherited properties such as
        /// Width never reach UpdateState.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == IsMoveProperty.PropertyName ||
                propertyName == IsOpenedHoodProperty.PropertyName ||
                propertyName == IsOpenedTrunkProperty.PropertyName ||
                propertyName == IsEngineTurnedOnProperty.PropertyName ||
                propertyName == IsSecurityOnProperty.PropertyName ||
                propertyName == IsEngineBlockedProperty.PropertyName ||
                propertyName == IsHeadlightTurnedOnProperty.PropertyName ||
                propertyName == IsDriverDoorOpenedProperty.PropertyName ||
                propertyName == IsPassengerDoorOpenedProperty.PropertyName)
            {
                UpdateState(propertyName);
            }
        }
    }
}
