/*
 * Drives a five-page intro carousel: a caller reports the current page index and a swipe percent,
 * and the view moves, fades, scales and rotates its XAML elements to match. CompleteAnimation is
 * the entry point for each step; it records page changes in _isPageChanged, captures each
 * element's laid-out start position on its first call, can slide the indicator circle through
 * MoveCircle, then passes the percent to one AnimateByPercent method per page. Those methods
 * compute positions from the recorded start fields and the screen width, so they depend on that
 * first capture. AnimateByPercent3 also records end positions that AnimateByPercent4 and
 * AnimateByPercent5 move toward.
 */
using MagnuM.ProjConstants;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Controls.Intro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroMainView : ContentView
    {
        #region --Constants--
        /// <summary>
        /// Serves two roles: in MoveCircle it is the opacity drop, in percent, of an icon a full
        /// step away from the circle, and in the AnimateByPercent methods it is the half-swipe
        /// threshold where the second phase of a page's animation begins.
        /// </summary>
        private const double TOPBAR_OPACITY_LEVEL = 50;
        #endregion

        #region --Fields--
        /// <summary>
        /// Top indicator icons in page order, so position i here matches the page index i passed to
        /// CompleteAnimation.
        /// </summary>
        private List<Image> ListTopIcons;
        /// <summary>
        /// Page index from the previous CompleteAnimation call; an incoming index that differs from
        /// it marks a page change.
        /// </summary>
        private int _viewIndex;
        private int _previousViewIndex;
        private const int ANIMATION_DURATION_PER_PERCENT = 5;
        private double _lastPreviousPercent;
        /// <summary>
        /// Set when CompleteAnimation sees a new index and cleared by a step with percent 0; while
        /// set, the label offset formulas run mirrored and the AnimateByPercent methods take their
        /// other direction branch.
        /// </summary>
        private bool _isPageChanged;

        /// <summary>
        /// Taken from AppConstants in the constructor, not from this view's own size; horizontal
        /// offsets are fractions of this width.
        /// </summary>
        private readonly double _screen_width;
        private readonly double _screen_height;

        /// <summary>
        /// The start positions below are captured once by InitStartPositions from the first real
        /// layout, and most frames compute absolute positions from them rather than from where an
        /// element currently is.
        /// </summary>
        private double NavBarPedalStartPositionY;
        private double NavBarPedalStartPositionX;
        private double NavBarStartPositionY;
        private double NavBarStartPositionX;

        /// <summary>
        /// The end fields here and LittleCarEndPosition are written by AnimateByPercent3 and read
        /// by AnimateByPercent4 and AnimateByPercent5; until AnimateByPercent3 has run they hold 0.
        /// </summary>
        private double SideMenuRightStartPositionX;
        private double SideMenuLeftStartPositionX;
        private double SideMenuRightEndPositionX;
        private double SideMenuLeftEndPositionX;

        private double SlideMenuStartPositionY;
        private double SlideMenuStartPositionX;

        private double LittleCarPositionX;
        private double LittleCarEnginePositionX;
        private double LittleCarLockPositionX;
        private double LittleCarPositionY;
        private double LittleCarEnginePositionY;
        private double LittleCarLockPositionY;
        private double LittleCarEndPosition;

        private double BackgroundBoxPositionX;
        private double PhoneStartPositionX;

        private double TitleLabelPositionX;
        private double DescriptionLabelPositionX;

        /// <summary>
        /// Cleared after the first CompleteAnimation call so start positions are read only once.
        /// </summary>
        private bool _needInitStartPositions = true;
        #endregion

        #region --Constructors--
        /// <summary>
        /// Hides every animated element so nothing shows before InitStartPositions has parked it
        /// off screen and restored its opacity.
        /// </summary>
        public IntroMainView()
        {
            InitializeComponent();

            _screen_width = AppConstants.SCREEN_WIDTH;
            _screen_height = AppConstants.SCREEN_HEIGHT;

            // Order must match page order, because MoveCircle treats neighbours in this list as
            // adjacent pages.
            ListTopIcons = new List<Image> { WelcomeIcon,
                                             HomeIcon,
                                             MoreIcon,
                                             SettingsIcon,
                                             AllFunctionsIcon
            };

            LittleCar.Opacity = 0;
            LittleCarEngine.Opacity = 0;
            LittleCarLock.Opacity = 0;
            BackgroundBox.Opacity = 0;
            Phone.Opacity = 0;
            NavBar.Opacity = 0;
            NavBarPedal.Opacity = 0;
            SideMenuLeft.Opacity = 0;
            SideMenuRight.Opacity = 0;
            SlideMenu.Opacity = 0;
            HomeViewTitleLabel.Opacity = 0;
            HomeViewDescriptionLabel.Opacity = 0;
            MoreViewTitleLabel.Opacity = 0;
            MoreViewDescriptionLabel.Opacity = 0;
            SettingsViewTitleLabel.Opacity = 0;
            SettingsViewDescriptionLabel.Opacity = 0;
            AllFunctionsViewTitleLabel.Opacity = 0;
            AllFunctionsViewDescriptionLabel.Opacity = 0;
        }
        #endregion

        #region --Implement Properties--
        /// <summary>
        /// Reads each element's laid-out X and Y as its start position, then parks the elements one
        /// screen width to the right so each page's content sits off screen until its swipe brings
        /// it in. The method is async void and CompleteAnimation does not await it, so only the
        /// code before the delay runs before the caller continues.
        /// </summary>
        private async void InitStartPositions()
        {
            NavBarPedalStartPositionX = NavBarPedal.X;
            NavBarPedalStartPositionY = NavBarPedal.Y;
            
            NavBarStartPositionY = NavBar.Y;
            NavBarStartPositionX = NavBar.X;

            SlideMenuStartPositionY = SlideMenu.Y;
            SlideMenuStartPositionX = SlideMenu.X;

            SideMenuRightStartPositionX = SideMenuRight.X;
            SideMenuLeftStartPositionX = SideMenuLeft.X;

            LittleCarPositionX = LittleCar.X;
            LittleCarEnginePositionX = LittleCarEngine.X;
            LittleCarLockPositionX = LittleCarLock.X;

            LittleCarPositionY = LittleCar.Y;
            LittleCarEnginePositionY = LittleCarEngine.Y;
            LittleCarLockPositionY = LittleCarLock.Y;

            BackgroundBoxPositionX= BackgroundBox.X;
            PhoneStartPositionX = Phone.X;

            TitleLabelPositionX = HomeViewTitleLabel.X;

            // A fixed 15 rather than a measured X, so every description label shares this left
            // edge; AnimateByPercent4 uses a matching 15 offset from its title instead.
            DescriptionLabelPositionX = 15;

            // The labels slide to their parked positions over 250 ms, while the elements below
            // jump there with a duration of 0.
            HomeViewTitleLabel.LayoutTo(new Rectangle(TitleLabelPositionX + _screen_width, HomeViewTitleLabel.Y, HomeViewTitleLabel.Width, HomeViewTitleLabel.Height), 250);
            MoreViewTitleLabel.LayoutTo(new Rectangle(TitleLabelPositionX + _screen_width, MoreViewTitleLabel.Y, MoreViewTitleLabel.Width, MoreViewTitleLabel.Height), 250);
            SettingsViewTitleLabel.LayoutTo(new Rectangle(TitleLabelPositionX + _screen_width, SettingsViewTitleLabel.Y, SettingsViewTitleLabel.Width, SettingsViewTitleLabel.Height), 250);

            HomeViewDescriptionLabel.LayoutTo(new Rectangle(DescriptionLabelPositionX + _screen_width, HomeViewDescriptionLabel.Y, HomeViewDescriptionLabel.Width, HomeViewDescriptionLabel.Height), 250);
            MoreViewDescriptionLabel.LayoutTo(new Rectangle(DescriptionLabelPositionX + _screen_width, MoreViewDescriptionLabel.Y, MoreViewDescriptionLabel.Width, MoreViewDescriptionLabel.Height), 250);
            SettingsViewDescriptionLabel.LayoutTo(new Rectangle(DescriptionLabelPositionX + _screen_width, SettingsViewDescriptionLabel.Y, SettingsViewDescriptionLabel.Width, SettingsViewDescriptionLabel.Height), 250);

            AllFunctionsViewTitleLabel.LayoutTo(new Rectangle(TitleLabelPositionX + _screen_width, AllFunctionsViewTitleLabel.Y, AllFunctionsViewTitleLabel.Width, AllFunctionsViewTitleLabel.Height), 250);
            AllFunctionsViewDescriptionLabel.LayoutTo(new Rectangle(DescriptionLabelPositionX + _screen_width, AllFunctionsViewDescriptionLabel.Y, AllFunctionsViewDescriptionLabel.Width, AllFunctionsViewDescriptionLabel.Height), 250);

            // Car pieces are also pushed down to four times their Y; their start Y values were
            // recorded before this, so later frames still compute from the original Y.
            LittleCar.LayoutTo(new Rectangle(LittleCarPositionX + _screen_width, LittleCar.Y * 4, LittleCar.Width, LittleCar.Height), 0);
            LittleCarEngine.LayoutTo(new Rectangle(LittleCarEnginePositionX + _screen_width, LittleCarEngine.Y * 4, LittleCarEngine.Width, LittleCarEngine.Height), 0);
            LittleCarLock.LayoutTo(new Rectangle(LittleCarLockPositionX + _screen_width, LittleCarLock.Y * 4, LittleCarLock.Width, LittleCarLock.Height), 0);

            BackgroundBox.LayoutTo(new Rectangle(BackgroundBoxPositionX + _screen_width, BackgroundBox.Y, BackgroundBox.Width, BackgroundBox.Height), 0);
            Phone.LayoutTo(new Rectangle(PhoneStartPositionX + _screen_width, Phone.Y, Phone.Width, Phone.Height), 0);

            NavBar.LayoutTo(new Rectangle(NavBarStartPositionX + _screen_width, NavBar.Y, NavBar.Width, NavBar.Height), 0);
            NavBarPedal.LayoutTo(new Rectangle(NavBarPedalStartPositionX + _screen_width, NavBarPedal.Y, NavBarPedal.Width, NavBarPedal.Height), 0);

            SideMenuLeft.LayoutTo(new Rectangle(SideMenuLeftStartPositionX + _screen_width, SideMenuLeft.Y, SideMenuLeft.Width, SideMenuLeft.Height), 0);
            SideMenuRight.LayoutTo(new Rectangle(SideMenuRightStartPositionX + _screen_width, SideMenuRight.Y, SideMenuRight.Width, SideMenuRight.Height), 0);

            SlideMenu.LayoutTo(new Rectangle(SlideMenuStartPositionX + _screen_width, SlideMenu.Y, SlideMenu.Width, SlideMenu.Height), 0);

            // The elements stay transparent for this second while they reach their parked
            // positions, and only then become visible.
            await Task.Delay(1000);

            LittleCar.Opacity = 1;
            LittleCarEngine.Opacity = 1;
            LittleCarLock.Opacity = 1;
            BackgroundBox.Opacity = 1;
            Phone.Opacity = 1;
            NavBar.Opacity = 1;
            NavBarPedal.Opacity = 1;
            SideMenuLeft.Opacity = 1;
            SideMenuRight.Opacity = 1;
            SlideMenu.Opacity = 1;
            HomeViewTitleLabel.Opacity = 1;
            HomeViewDescriptionLabel.Opacity = 1;
            MoreViewTitleLabel.Opacity = 1;
            MoreViewDescriptionLabel.Opacity = 1;
            SettingsViewTitleLabel.Opacity = 1;
            SettingsViewDescriptionLabel.Opacity = 1;
            AllFunctionsViewTitleLabel.Opacity = 1;
            AllFunctionsViewDescriptionLabel.Opacity = 1;
        }
        #endregion

        #region --Private Helpers--
        /// <summary>
        /// Slides the filled circle between top icons and cross-fades the two icons involved. A
        /// positive percent moves toward the icon at index - 1, zero or negative toward index + 1;
        /// a neighbour outside the list is skipped, but index itself must be a valid position in
        /// ListTopIcons.
        /// </summary>
        public void MoveCircle(int index, double percent)
        {
            int another_index;
            double offsetX = 0;

            // Pixels of circle travel per percent of swipe, taken from the spacing of the first
            // two icons, so the same step is used between every pair of icons.
            double offset_share = (HomeIcon.X - WelcomeIcon.X) / 100; // 100 - отклонение закрăшенного кружка в процентах

            // Example: icons 60 apart give 0.6 per percent; with the current icon at X 100 and
            // percent 50 the circle goes to 70.
            offsetX = ListTopIcons[index].X - (offset_share * percent);

            if (percent > 0)
            {
                another_index = index - 1;
            }
            else
            {
                another_index = index + 1;
            }

            // The current icon fades from 1 at percent 0 to 0.5 at a full swipe while the
            // neighbour brightens from 0.5 to 1; at percent 50 both sit at 0.75.
            ListTopIcons[index].Opacity = 1 - ((0.5 * Math.Abs(percent)) / 100);
            if ((ListTopIcons.Count != another_index) && (another_index > -1))
            {
                ListTopIcons[another_index].Opacity = 1 - ((TOPBAR_OPACITY_LEVEL - (0.5 * Math.Abs(percent))) / 100);
            }

            // An offsetX of exactly 0 leaves the circle where it is.
            if (offsetX != 0)
            {
                CircleIcon.Layout(new Rectangle(offsetX, CircleIcon.Y, CircleIcon.Width, CircleIcon.Height));
            }

            // At a full swipe the circle snaps onto the neighbour, if there is one. The recursive
            // call with percent 0 sets that icon to 1 and its index + 1 neighbour to 0.5.
            if (Math.Abs(percent) == 100 && (ListTopIcons.Count != another_index) && (another_index > -1))
            {
                MoveCircle(another_index, 0);
            }
        }

        /// <summary>
        /// Welcome page: the car graphics slide left by |percent| percent of their own width, the
        /// same way for either swipe direction since only the magnitude is used, and the welcome
        /// labels follow the swipe.
        /// </summary>
        public void AnimateByPercent1(double percent) // From WelcomeView to HomeView
        {

            CarMain.TranslationX = 0 - ((CarMain.Width / 100) * Math.Abs(percent));
            CarLineMain.TranslationX = 0 - ((CarLineMain.Width / 100) * Math.Abs(percent));

            // The result is offsetX = percent% of the screen width, negated while _isPageChanged is set.
            // On a 400-wide screen, percent -30 gives -120, or +120 under _isPageChanged.
            percent += 100;
            if (_isPageChanged)
            {
                percent = 200 - percent;
            }

            //_screenWidth - это значение вернётся чтобы отображалась следующая вьюшка 
            //percent / 100 * _screenWidth первое значение которое отвечает за процент(смещение)
            //- _screenWidth точка старта для корректного отображения Title & Description
            double offsetX = (_screen_width / 100 * percent) - _screen_width;
            // Set through TranslationX, so the offset is added to each label's laid-out position
            // rather than replacing it as Layout does on the other pages.
            WelcomeLabel.TranslationX = TitleLabelPositionX + offsetX;
            MagnumLogo.TranslationX = TitleLabelPositionX + offsetX;
            MagnumDescription.TranslationX = TitleLabelPositionX + offsetX;
        }

        /// <summary>
        /// Home page, split into phases by swipe percent. Past a half swipe in the direction
        /// matching _isPageChanged, the bar, menus, car pieces, box and phone slide right, a full
        /// width at a full swipe; within a half swipe the nav bar, car and slide menu move
        /// vertically; the title and description follow the swipe in every case.
        /// </summary>
        public void AnimateByPercent2(double percent) // From HomeView to MoreView
        {
            if (percent > TOPBAR_OPACITY_LEVEL)
            {
                //Concept of animating

                if (!_isPageChanged)
                {
                    // sc_percent rescales the second half of the swipe to 0..100: percent 75 gives
                    // 50, so on a 400-wide screen each element sits 200 right of its start X, and
                    // at 100 a full width away.
                    double sc_percent = (2 * (Math.Abs(percent) - TOPBAR_OPACITY_LEVEL));
                    SideMenuLeft.Layout(new Rectangle(_screen_width + SideMenuLeftStartPositionX - (_screen_width / 100 * (100 - sc_percent)), SideMenuLeft.Y, SideMenuLeft.Width, SideMenuLeft.Height));
                    SideMenuRight.Layout(new Rectangle(_screen_width + SideMenuRightStartPositionX - (_screen_width / 100 * (100 - sc_percent)), SideMenuRight.Y, SideMenuRight.Width, SideMenuRight.Height));
                    SlideMenu.Layout(new Rectangle(_screen_width + SlideMenuStartPositionX - (_screen_width / 100 * (100 - sc_percent)), SlideMenu.Y, SlideMenu.Width, SlideMenu.Height));
                    NavBar.Layout(new Rectangle(_screen_width + NavBarStartPositionX - (_screen_width / 100 * (100 - sc_percent)), NavBar.Y, NavBar.Width, NavBar.Height));
                    NavBarPedal.Layout(new Rectangle(_screen_width + NavBarPedalStartPositionX - (_screen_width / 100 * (100 - sc_percent)), NavBarPedal.Y, NavBarPedal.Width, NavBarPedal.Height));

                    LittleCar.Layout(new Rectangle(_screen_width + LittleCarPositionX - (_screen_width / 100 * (100 - sc_percent)), LittleCar.Y, LittleCar.Width, LittleCar.Height));
                    LittleCarEngine.Layout(new Rectangle(_screen_width + LittleCarEnginePositionX - (_screen_width / 100 * (100 - sc_percent)), LittleCarEngine.Y, LittleCarEngine.Width, LittleCarEngine.Height));
                    LittleCarLock.Layout(new Rectangle(_screen_width + LittleCarLockPositionX - (_screen_width / 100 * (100 - sc_percent)), LittleCarLock.Y, LittleCarLock.Width, LittleCarLock.Height));

                    BackgroundBox.Layout(new Rectangle(_screen_width + BackgroundBoxPositionX - (_screen_width / 100 * (100 - sc_percent)), BackgroundBox.Y, BackgroundBox.Width, BackgroundBox.Height));
                    Phone.Layout(new Rectangle(_screen_width + PhoneStartPositionX - (_screen_width / 100 * (100 - sc_percent)), Phone.Y, Phone.Width, Phone.Height));
                }
            }
            else if (percent < -50)
            {
                // Mirror of the branch above for negative percent, run only while _isPageChanged
                // is set, with the same sc_percent formula on |percent|.
                if (_isPageChanged)
                {
                    double sc_percent = (2 * (Math.Abs(percent) - TOPBAR_OPACITY_LEVEL));
                    SideMenuLeft.Layout(new Rectangle(_screen_width + SideMenuLeftStartPositionX - (_screen_width / 100 * (100 - sc_percent)), SideMenuLeft.Y, SideMenuLeft.Width, SideMenuLeft.Height));
                    SideMenuRight.Layout(new Rectangle(_screen_width + SideMenuRightStartPositionX - (_screen_width / 100 * (100 - sc_percent)), SideMenuRight.Y, SideMenuRight.Width, SideMenuRight.Height));
                    SlideMenu.Layout(new Rectangle(_screen_width + SlideMenuStartPositionX - (_screen_width / 100 * (100 - sc_percent)), SlideMenu.Y, SlideMenu.Width, SlideMenu.Height));
                    NavBar.Layout(new Rectangle(_screen_width + NavBarStartPositionX - (_screen_width / 100 * (100 - sc_percent)), NavBar.Y, NavBar.Width, NavBar.Height));
                    NavBarPedal.Layout(new Rectangle(_screen_width + NavBarPedalStartPositionX - (_screen_width / 100 * (100 - sc_percent)), NavBarPedal.Y, NavBarPedal.Width, NavBarPedal.Height));

                    LittleCar.Layout(new Rectangle(_screen_width + LittleCarPositionX - (_screen_width / 100 * (100 - sc_percent)), LittleCar.Y, LittleCar.Width, LittleCar.Height));
                    LittleCarEngine.Layout(new Rectangle(_screen_width + LittleCarEnginePositionX - (_screen_width / 100 * (100 - sc_percent)), LittleCarEngine.Y, LittleCarEngine.Width, LittleCarEngine.Height));
                    LittleCarLock.Layout(new Rectangle(_screen_width + LittleCarLockPositionX - (_screen_width / 100 * (100 - sc_percent)), LittleCarLock.Y, LittleCarLock.Width, LittleCarLock.Height));

                    BackgroundBox.Layout(new Rectangle(_screen_width + BackgroundBoxPositionX - (_screen_width / 100 * (100 - sc_percent)), BackgroundBox.Y, BackgroundBox.Width, BackgroundBox.Height));
                    Phone.Layout(new Rectangle(_screen_width + PhoneStartPositionX - (_screen_width / 100 * (100 - sc_percent)), Phone.Y, Phone.Width, Phone.Height));
                }

                // The exact value -51 snaps every element back to its recorded start X, overriding
                // the branch above for that one value.
                if (percent == -51)
                {
                    SideMenuLeft.Layout(new Rectangle(SideMenuLeftStartPositionX, SideMenuLeft.Y, SideMenuLeft.Width, SideMenuLeft.Height));
                    SideMenuRight.Layout(new Rectangle(SideMenuRightStartPositionX, SideMenuRight.Y, SideMenuRight.Width, SideMenuRight.Height));
                    SlideMenu.Layout(new Rectangle(SlideMenuStartPositionX, SlideMenu.Y, SlideMenu.Width, SlideMenu.Height));
                    NavBar.Layout(new Rectangle(NavBarStartPositionX, NavBar.Y, NavBar.Width, NavBar.Height));
                    NavBarPedal.Layout(new Rectangle(NavBarPedalStartPositionX, NavBarPedal.Y, NavBarPedal.Width, NavBarPedal.Height));

                    LittleCar.Layout(new Rectangle(LittleCarPositionX, LittleCar.Y, LittleCar.Width, LittleCar.Height));
                    LittleCarEngine.Layout(new Rectangle(LittleCarEnginePositionX, LittleCarEngine.Y, LittleCarEngine.Width, LittleCarEngine.Height));
                    LittleCarLock.Layout(new Rectangle(LittleCarLockPositionX, LittleCarLock.Y, LittleCarLock.Width, LittleCarLock.Height));

                    BackgroundBox.Layout(new Rectangle(BackgroundBoxPositionX, BackgroundBox.Y, BackgroundBox.Width, BackgroundBox.Height));
                    Phone.Layout(new Rectangle(PhoneStartPositionX, Phone.Y, Phone.Width, Phone.Height));
                }
            }
            else
            {
                // Only the direction matching _isPageChanged moves the bar and car. The slide menu below
                // moves in both directions.
                if ((percent > 0 && !_isPageChanged) || (_isPageChanged && percent < 1))
                {
                    // At percent 0 the bar sits one bar height below its start Y and rises to the
                    // start Y at a half swipe; the pedal is kept directly under the bar.
                    double offestY_NavBar = NavBarStartPositionY + NavBar.Height - ((NavBar.Height / 100) * Math.Abs(percent * 2));
                    NavBar.Layout(new Rectangle(NavBar.X, offestY_NavBar, NavBar.Width, NavBar.Height));
                    NavBarPedal.Layout(new Rectangle(NavBarPedal.X, offestY_NavBar + NavBar.Height, NavBarPedal.Width, NavBarPedal.Height));

                    // The car pieces move from their start Y at percent 0 down by one LittleCar
                    // height at a half swipe; all three use LittleCar's height, so they shift by
                    // the same amount.
                    double offestY_LittleCar = LittleCarPositionY + ((LittleCar.Height / 100) * Math.Abs(percent) * 2);
                    double offestY_LittleCarEngine = LittleCarEnginePositionY + ((LittleCar.Height / 100) * Math.Abs(percent) * 2);
                    double offestY_LittleCarLock = LittleCarLockPositionY + ((LittleCar.Height / 100) * Math.Abs(percent) * 2);
                    LittleCar.Layout(new Rectangle(LittleCar.X, offestY_LittleCar, LittleCar.Width, LittleCar.Height));
                    LittleCarEngine.Layout(new Rectangle(LittleCarEngine.X, offestY_LittleCarEngine, LittleCarEngine.Width, LittleCarEngine.Height));
                    LittleCarLock.Layout(new Rectangle(LittleCarLock.X, offestY_LittleCarLock, LittleCarLock.Width, LittleCarLock.Height));
                }
                // Same curve as the bar, written as NavBar.Height / 50 per percent; subtracting
                // SlideMenu.Height minus NavBar.Height puts the menu's bottom edge where the bar's
                // bottom edge would be.
                double offestY_SlideMenu = NavBarStartPositionY + NavBar.Height - (NavBar.Height / 100 * 100 / TOPBAR_OPACITY_LEVEL * Math.Abs(percent));
                SlideMenu.Layout(new Rectangle(SlideMenu.X, offestY_SlideMenu - ((SlideMenu.Height) - NavBar.Height), SlideMenu.Width, SlideMenu.Height));
            }

            // The label offset is percent percent of the screen width, mirrored while
            // _isPageChanged is set: unmirrored, percent 0 leaves the labels at their start X and
            // -100 puts them one width to the left.
            percent += 100;
            if (_isPageChanged)
            {
                percent = 200 - percent;
            }

            double offsetX = (_screen_width / 100 * percent) - _screen_width;
            HomeViewTitleLabel.Layout(new Rectangle(TitleLabelPositionX + offsetX, HomeViewTitleLabel.Y, HomeViewTitleLabel.Width, HomeViewTitleLabel.Height));
            HomeViewDescriptionLabel.Layout(new Rectangle(DescriptionLabelPositionX + offsetX, HomeViewDescriptionLabel.Y, HomeViewDescriptionLabel.Width, HomeViewDescriptionLabel.Height));
        }

        /// <summary>
        /// More page: within a half swipe the left side menu and car slide; past it, in the
        /// direction matching _isPageChanged, the engine and lock icons fade by swipe amount. It
        /// then records end positions used by the next two pages.
        /// </summary>
        public void AnimateByPercent3(double percent) //From MoreView to SettingsView
        {
            if (percent <= -50)
            {
                if (_isPageChanged)
                {
                    double sc_percent = (2 * (Math.Abs(percent) - TOPBAR_OPACITY_LEVEL));
                    // Reduces to sc_percent / 100: percent -75 gives opacity 0.5, a full swipe
                    // gives 1 and a half swipe 0.
                    double opacity = (1 - (1 * (100 - sc_percent) / 100));

                    LittleCarEngine.Opacity = opacity;
                    LittleCarLock.Opacity = opacity;
                }
            }
            else if (percent > TOPBAR_OPACITY_LEVEL)
            {
                if (!_isPageChanged)
                {
                    double sc_percent = (2 * (Math.Abs(percent) - TOPBAR_OPACITY_LEVEL));
                    double opacity = (1 - (1 * (100 - sc_percent) / 100));

                    LittleCarEngine.Opacity = opacity;
                    LittleCarLock.Opacity = opacity;

                    // Past the half swipe the car and left side menu are pinned to their start X,
                    // where the middle branch leaves them at a half swipe.
                    LittleCar.Layout(new Rectangle(LittleCarPositionX, LittleCar.Y, LittleCar.Width, LittleCar.Height));
                    SideMenuLeft.Layout(new Rectangle(SideMenuLeftStartPositionX, SideMenuLeft.Y, SideMenuLeft.Width, SideMenuLeft.Height));
                }
            }
            else if ((percent > 0 && !_isPageChanged) || (_isPageChanged && percent < 1))
            {
                double value = percent * 2;
                // At percent 0 the menu sits one own width right of its start and reaches the
                // start at a half swipe; the car moves a fifth of its width over the same range,
                // so a 100-wide car at percent 25 sits 10 right of its start.
                SideMenuLeft.Layout(new Rectangle(SideMenuLeftStartPositionX + SideMenuLeft.Width / 100 * (100 - Math.Abs(value)), SideMenuLeft.Y, SideMenuLeft.Width, SideMenuLeft.Height));
                LittleCar.Layout(new Rectangle(LittleCarPositionX + LittleCar.Width / 500 * (100 - Math.Abs(value)), LittleCar.Y, LittleCar.Width, LittleCar.Height));
            }

            percent += 100;
            if (_isPageChanged)
            {
                percent = 200 - percent;
            }

            double offsetX = (_screen_width / 100 * percent) - _screen_width;

            MoreViewTitleLabel.Layout(new Rectangle(TitleLabelPositionX + offsetX, MoreViewTitleLabel.Y, MoreViewTitleLabel.Width, MoreViewTitleLabel.Height));
            MoreViewDescriptionLabel.Layout(new Rectangle(DescriptionLabelPositionX + offsetX, MoreViewDescriptionLabel.Y, MoreViewDescriptionLabel.Width, MoreViewDescriptionLabel.Height));

            // These take whatever X the last frame left, so the next pages move toward the
            // positions this page last showed; the right menu's end is one own width left of its
            // start.
            SideMenuLeftEndPositionX = SideMenuLeft.X;
            LittleCarEndPosition = LittleCar.X;

            SideMenuRightEndPositionX = SideMenuRightStartPositionX - SideMenuRight.Width;
        }

        /// <summary>
        /// Settings page: past a half swipe it moves the left menu, the car and the right menu
        /// between positions recorded earlier, and the settings labels follow the swipe.
        /// </summary>
        public void AnimateByPercent4(double percent) //From SettingsView to AllFunctionsView
        {
            // HelpLabel is shown on this page and hidden again by AnimateByPercent5; only the
            // exact opacities 0 and 1 are checked.
            if (HelpLabel.Opacity == 0)
            {
                HelpLabel.Opacity = 1;
            }

            if (Math.Abs(percent) >= TOPBAR_OPACITY_LEVEL)
            {
                // sc_percent runs from 0 at a half swipe to 100 at a full swipe: |percent| 75
                // gives 50.
                double sc_percent = 100 - Math.Abs(Math.Abs(percent) - 100) * 2;
                // Only the left menu checks direction; the car and right menu move for either
                // sign.
                if ((_isPageChanged && percent < 0) || (!_isPageChanged && percent > 0))
                {
                    double offsetXsmallMenuLeft = SideMenuLeftStartPositionX + (SideMenuLeftEndPositionX - SideMenuLeftStartPositionX) * sc_percent / 100;
                    SideMenuLeft.Layout(new Rectangle(offsetXsmallMenuLeft, SideMenuLeft.Y, SideMenuLeft.Width, SideMenuLeft.Height));
                }

                // The car travels from the mirror image of its end X about its start X to the end
                // X: start 100 and end 120 give 80, and sc_percent 50 puts it at 100.
                double lastPositionCar = LittleCarPositionX - (LittleCarEndPosition - LittleCarPositionX);
                double offsetXcar = lastPositionCar + (LittleCarEndPosition - lastPositionCar) * sc_percent / 100;
                LittleCar.Layout(new Rectangle(offsetXcar, LittleCar.Y, LittleCar.Width, LittleCar.Height));

                // The complement of sc_percent, so the right menu is at its end, one width left of
                // start, at a half swipe and back at its start X at a full swipe.
                double sc_percentBigMenu = Math.Abs(Math.Abs(percent) - 100) * 2;
                double offsetXbigMenuRight = SideMenuRightStartPositionX + (SideMenuRightEndPositionX - SideMenuRightStartPositionX) * sc_percentBigMenu / 100;
                SideMenuRight.Layout(new Rectangle(offsetXbigMenuRight, SideMenuRight.Y, SideMenuRight.Width, SideMenuRight.Height));
            }

            percent += 100;
            if (_isPageChanged)
            {
                percent = 200 - percent;
            }

            double offsetX = (_screen_width / 100 * percent) - _screen_width;
                SettingsViewTitleLabel.Layout(new Rectangle(TitleLabelPositionX + offsetX, SettingsViewTitleLabel.Y, SettingsViewTitleLabel.Width, SettingsViewTitleLabel.Height));
                // The description reads the title's X after the Layout call above and sits 15 to
                // its right, 30 narrower than the screen, instead of using
                // DescriptionLabelPositionX.
                SettingsViewDescriptionLabel.Layout(new Rectangle(SettingsViewTitleLabel.X + 15, SettingsViewDescriptionLabel.Y, _screen_width - 30, SettingsViewDescriptionLabel.Height));
        }

        /// <summary>
        /// Last page: hides HelpLabel, scales, turns and moves the car back toward its start,
        /// raises the slide menu with the pedal beneath it, and slides the labels.
        /// </summary>
        public void AnimateByPercent5(double percent) //From AllFunctionsView to SettingsView
        {
            if (HelpLabel.Opacity == 1)
            {
                HelpLabel.Opacity = 0;
            }

            if (Math.Abs(percent) > 65)
            {
                // Scale equals |percent| / 100 and is only changed while it stays above 0.65;
                // nearer percent 0 the last set scale remains.
                LittleCar.Scale = ( Math.Abs(percent) / 100);
            }
            
            
            if (Math.Abs(percent) >= TOPBAR_OPACITY_LEVEL)
            {
                // Here sc_percent is 0 at a full swipe and 100 at a half swipe, the reverse of
                // AnimateByPercent4: |percent| 75 gives 50.
                double sc_percent = Math.Abs(Math.Abs(percent) - 100) * 2;
                // At sc_percent 0 the car is at the end X recorded by AnimateByPercent3; at 100 it
                // is at its start X, with Y moved from its start Y to start Y plus
                // LittleCarPositionX / 7.8.
                double offsetXcar = LittleCarEndPosition + (LittleCarPositionX - LittleCarEndPosition)  * sc_percent / 100;
                double lastYcarPosition = LittleCarPositionY + (LittleCarPositionX / 7.8); // Высчитанное отклонение.
                double offsetYcar = LittleCarPositionY + (lastYcarPosition - LittleCarPositionY) * sc_percent / 100;

                LittleCar.Layout(new Rectangle(offsetXcar, offsetYcar, LittleCar.Width, LittleCar.Height));

                // Rotation goes from 0 at a full swipe to -90 at a half swipe.
                LittleCar.Rotation = (sc_percent) * -90 / 100;

                // The icons fade in only when the rotation is exactly -90, at |percent| 50, and
                // are hidden once it is -88 or more; during the 250 ms fade their opacity is
                // neither 0 nor 1, so neither check fires.
                if ((LittleCar.Rotation == -90) && (EngineOffIcon.Opacity == 0))
                {
                    EngineOffIcon.FadeTo(1, 250);
                    LockIcon.FadeTo(1, 250);
                }

                if ((LittleCar.Rotation >= -88) && (EngineOffIcon.Opacity == 1))
                {
                    EngineOffIcon.Opacity = 0;
                    LockIcon.Opacity = 0;
                }
            }

            // The menu rises from SideMenuRight's Y by |percent| percent of its own height, and
            // the pedal is kept right below it.
            double offestYsideMenu = SideMenuRight.Y - SlideMenu.Height / 100 * Math.Abs(percent);
            SlideMenu.Layout(new Rectangle(SlideMenu.X, offestYsideMenu, SlideMenu.Width, SlideMenu.Height));
            NavBarPedal.Layout(new Rectangle(NavBarPedal.X, offestYsideMenu + SlideMenu.Height, NavBarPedal.Width, NavBarPedal.Height));

            // Any percent below 1 has its sign flipped, so for negative swipes the labels shift
            // right by |percent| percent of the screen width from their start X, with no
            // screen-width offset as on the other pages: on a 400-wide screen, percent -50 gives
            // 200.
            if (percent < 1)
            {
                percent *= -1;
            }

            double offsetX = (_screen_width / 100 * percent);
            AllFunctionsViewTitleLabel.Layout(new Rectangle(TitleLabelPositionX + offsetX, AllFunctionsViewTitleLabel.Y, AllFunctionsViewTitleLabel.Width, AllFunctionsViewTitleLabel.Height));
            AllFunctionsViewDescriptionLabel.Layout(new Rectangle(DescriptionLabelPositionX + offsetX, AllFunctionsViewDescriptionLabel.Y, AllFunctionsViewDescriptionLabel.Width, AllFunctionsViewDescriptionLabel.Height));
        }
        #endregion

        #region --Public Methods--
        /// <summary>
        /// Entry point for each swipe step: index is the page (0 to 4) and percent the swipe
        /// amount, positive toward the previous page. Other index values update the state but
        /// animate nothing, and MoveCircle still needs a valid index.
        /// </summary>
        public void CompleteAnimation(int index, double percent, bool isNeedMoveCircle = false)
        {

            // A new index sets _isPageChanged, which mirrors the label formulas and switches
            // direction branches until a step with percent 0 arrives.
            if (index != _viewIndex)
            {
                _isPageChanged = true;
                _previousViewIndex = _viewIndex;

                if (_previousViewIndex > index)
                {
                    _lastPreviousPercent = 101;
                }
                else
                {
                    _lastPreviousPercent = -101;
                }
            }

            _viewIndex = index;

            // This runs after the page-change check, so a step that reports a new page at exactly
            // percent 0 leaves _isPageChanged cleared.
            if (percent == 0)
            {
                // A step at percent 0 means the view rests on a page, so direction mirroring ends
                // here even if this same step reported a new page.
                _isPageChanged = false;
            }


            // Start positions are read here rather than in the constructor because the elements
            // have real bounds only after layout; InitStartPositions is not awaited, so this
            // call's frame runs while the elements are still hidden.
            if (_needInitStartPositions)
            {
                InitStartPositions();
                _needInitStartPositions = false;
            }

            if (isNeedMoveCircle)
                MoveCircle(index, percent);

            switch (index)
            {
                case 0:
                    AnimateByPercent1(percent);
                    break;
                case 1:
                    AnimateByPercent2(percent);
                    break;
                case 2:
                    AnimateByPercent3(percent);
                    break;
                case 3:
                    AnimateByPercent4(percent);
                    break;
                case 4:
                    AnimateByPercent5(percent);
                    break;
            }
            _lastPreviousPercent = percent;

        }
        #endregion
    }
}
