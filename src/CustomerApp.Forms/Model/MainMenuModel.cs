/*
 * Holds bindable state for a menu and toolbar: a title, visibility flags for the toolbar, menu,
 * home button, bell, back button, badge, full name and tier, image sources, and command slots for
 * taps and back navigation. Each property keeps a private backing field and raises PropertyChanged
 * through BindableObject.OnPropertyChanged only when the new value differs from the stored one, so
 * a bound view refreshes just on real changes. Nothing here runs the commands; whoever creates the
 * object assigns them and bound controls invoke them. No property depends on another, so they can
 * be set in any order.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace CustomerApp.Model
{
    /// <summary>
    /// None of these properties is registered as a BindableProperty; each is a plain CLR property
    /// that only announces its changes through OnPropertyChanged.
    /// </summary>
    class MainMenuModel : BindableObject
    {

        private string _Title;
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                // String != compares contents, so assigning an equal string held in a different
                // instance raises no notification.
                if (_Title != value)
                {
                    _Title = value;
                    // The literal must match the property name exactly; renaming the property
                    // without changing the string leaves bound views unaware of updates.
                    OnPropertyChanged("Title");
                }
            }
        }


        private double _imageMenuHeight;
        public double imageMenuHeight
        {
            get { return _imageMenuHeight; }
            set
            {
                // Plain double comparison: assigning NaN raises a notification every time, since
                // NaN != NaN is true, while 0.0 and -0.0 count as equal and raise nothing.
                if (_imageMenuHeight != value)
                {
                    _imageMenuHeight = value;
                    // The name passed here starts lower-case, and bindings must use it exactly as
                    // written.
                    OnPropertyChanged("imageMenuHeight");
                }
            }
        }

        private double _RotateBack;
        public double RotateBack
        {
            get { return _RotateBack; }
            set
            {
                // Same double comparison as imageMenuHeight, including the NaN case.
                if (_RotateBack != value)
                {
                    _RotateBack = value;
                    OnPropertyChanged("RotateBack");
                }
            }
        }

        private bool _Showtoolbar;
        public bool Showtoolbar
        {
            get { return _Showtoolbar; }
            set
            {
                // A flag notifies only on an actual flip; setting false on a new instance raises
                // nothing because every bool field starts as false.
                if (_Showtoolbar != value)
                {
                    _Showtoolbar = value;
                    OnPropertyChanged("Showtoolbar");
                }
            }
        }

        private bool _Showmenu;
        public bool Showmenu
        {
            get { return _Showmenu; }
            set
            {
                if (_Showmenu != value)
                {
                    _Showmenu = value;
                    OnPropertyChanged("Showmenu");
                }
            }
        }

        private bool _ShowHomeBtn;
        public bool ShowHomeBtn
        {
            get { return _ShowHomeBtn; }
            set
            {
                if (_ShowHomeBtn != value)
                {
                    _ShowHomeBtn = value;
                    OnPropertyChanged("ShowHomeBtn");
                }
            }
        }

        private bool _ShowBell;
        public bool ShowBell
        {
            get { return _ShowBell; }
            set
            {
                if (_ShowBell != value)
                {
                    _ShowBell = value;
                    OnPropertyChanged("ShowBell");
                }
            }
        }

        private bool _ShowBackBtn;
        public bool ShowBackBtn
        {
            get { return _ShowBackBtn; }
            set
            {
                if (_ShowBackBtn != value)
                {
                    _ShowBackBtn = value;
                    OnPropertyChanged("ShowBackBtn");
                }
            }
        }

        private bool _ShowBadge;
        public bool ShowBadge
        {
            get { return _ShowBadge; }
            set
            {
                // The badge flag and BadgeNumber are independent; showing the badge neither sets
                // nor checks a number.
                if (_ShowBadge != value)
                {
                    _ShowBadge = value;
                    OnPropertyChanged("ShowBadge");
                }
            }
        }

        private ImageSource _IconSource;
        public ImageSource IconSource
        {
            get { return _IconSource; }
            set
            {
                if (_IconSource != value)
                {
                    _IconSource = value;
                    OnPropertyChanged("IconSource");
                }
            }
        }

        private string _BadgeNumber;
        public string BadgeNumber
        {
            get
            {
                return _BadgeNumber;
            }
            set
            {
                // Held as a string, so "5" and "05" are different values and switching between
                // them raises a notification.
                if (_BadgeNumber != value)
                {
                    _BadgeNumber = value;
                    OnPropertyChanged("BadgeNumber");
                }
            }
        }

        private ICommand _BackCommand;
        public ICommand BackCommand
        {
            get { return _BackCommand; }
            set
            {
                // ICommand is an interface, so != compares references: a new Command wrapping the
                // same action still counts as a change and notifies.
                if (_BackCommand != value)
                {
                    _BackCommand = value;
                    OnPropertyChanged("BackCommand");
                }
            }
        }


        private ICommand _tap1Command;
        public ICommand tap1Command
        {
            get
            {
                return _tap1Command;
            }
            set
            {
                // The numbered tap commands, tapSnowBallCommand, tapHomeCommand and tapTierCommand
                // use the same reference test; assigning null clears the slot and notifies once.
                if (_tap1Command != value)
                {
                    _tap1Command = value;
                    OnPropertyChanged("tap1Command");
                }
            }
        }

        private ICommand _tap2Command;
        public ICommand tap2Command
        {
            get { return _tap2Command; }
            set
            {
                if (_tap2Command != value)
                {
                    _tap2Command = value;
                    OnPropertyChanged("tap2Command");
                }
            }
        }
        private ICommand _tap3Command;
        public ICommand tap3Command
        {
            get { return _tap3Command; }
            set
            {
                if (_tap3Command != value)
                {
                    _tap3Command = value;
                    OnPropertyChanged("tap3Command");
                }
            }
        }
        private ICommand _tap4Command;
        public ICommand tap4Command
        {
            get { return _tap4Command; }
            set
            {
                if (_tap4Command != value)
                {
                    _tap4Command = value;
                    OnPropertyChanged("tap4Command");
                }
            }
        }

        private ICommand _tapSnowBallCommand;
        public ICommand tapSnowBallCommand
        {
            get { return _tapSnowBallCommand; }
            set
            {
                if (_tapSnowBallCommand != value)
                {
                    _tapSnowBallCommand = value;
                    OnPropertyChanged("tapSnowBallCommand");
                }
            }
        }
        private ICommand _tapHomeCommand;
        public ICommand tapHomeCommand
        {
            get { return _tapHomeCommand; }
            set
            {
                if (_tapHomeCommand != value)
                {
                    _tapHomeCommand = value;
                    OnPropertyChanged("tapHomeCommand");
                }
            }
        }
        private object _dataObject;
        public object dataObject
        {
            get
            {
                return this._dataObject;
            }
            set
            {
                // Typed as object, so != compares references: assigning a freshly boxed 5 when a
                // boxed 5 is already stored counts as a change and notifies again, and two
                // separate string instances with equal text also count as different.
                if (_dataObject != value)
                {
                    _dataObject = value;
                    OnPropertyChanged("dataObject");
                }
            }

        }

        private ICommand _tapTierCommand;
        public ICommand tapTierCommand
        {
            get { return _tapTierCommand; }
            set
            {
                if (_tapTierCommand != value)
                {
                    _tapTierCommand = value;
                    OnPropertyChanged("tapTierCommand");
                }
            }
        }

        private bool _ShowFullName;
        public bool ShowFullName
        {
            get { return _ShowFullName; }
            set
            {
                // ShowFullName and FullName are set separately; the flag does not check that a
                // name is present.
                if (_ShowFullName != value)
                {
                    _ShowFullName = value;
                    OnPropertyChanged("ShowFullName");
                }
            }
        }

        private string _FullName;
        public string FullName
        {
            get
            {
                return _FullName;
            }
            set
            {
                if (_FullName != value)
                {
                    _FullName = value;
                    OnPropertyChanged("FullName");
                }
            }
        }

        private string _TierName;
        public string TierName
        {
            get
            {
                return _TierName;
            }
            set
            {
                if (_TierName != value)
                {
                    _TierName = value;
                    OnPropertyChanged("TierName");
                }
            }
        }

        private bool _ShowTier;
        public bool ShowTier
        {
            get { return _ShowTier; }
            set
            {
                // ShowTier does not read TierName, TierSource or IconTierSource; callers fill
                // those before or after toggling it.
                if (_ShowTier != value)
                {
                    _ShowTier = value;
                    OnPropertyChanged("ShowTier");
                }
            }
        }

        private ImageSource _TierSource;
        public ImageSource TierSource
        {
            get { return _TierSource; }
            set
            {
                if (_TierSource != value)
                {
                    _TierSource = value;
                    OnPropertyChanged("TierSource");
                }
            }
        }

        private ImageSource _IconTierSource;
        public ImageSource IconTierSource
        {
            get { return _IconTierSource; }
            set
            {
                // TierSource and IconTierSource hold separate images, and neither is derived from
                // the other.
                if (_IconTierSource != value)
                {
                    _IconTierSource = value;
                    OnPropertyChanged("IconTierSource");
                }
            }
        }

    }
}
