/*
 * A BottomNavigationView that is set up through Init. Init clears any animation, inflates a menu,
 * optionally preselects an item and chooses labelled or unlabelled items.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Tides.Droid.Adapters;
using Tides.Core.Helpers;
using Android.Content.Res;
using AndroidX.Core.Content;

namespace Tides.Droid.CustomViews
{
    class NoAnimationBottomNavigationView : BottomNavigationView
    {
        /// <summary>
        /// The three constructors only forward to the base view; the two- and three-argument forms
        /// are the ones Android uses when inflating from XML.
        /// </summary>
        public NoAnimationBottomNavigationView(Context context) : base(context)
        {
        }

        public NoAnimationBottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public NoAnimationBottomNavigationView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// A checkedButtonId of -1 means no preselection; labels stay hidden unless showText is
        /// true.
        /// </summary>
        public void Init(int menuRes, int checkedButtonId = -1, bool showText = false)
        {
            ClearAnimation();
            InflateMenu(menuRes);
            if (checkedButtonId != -1)
            {
                CheckItem(checkedButtonId);
            }
            LabelVisibilityMode = NavigationBarView.LabelVisibilityUnlabeled;
            if (showText)
            {
                LabelVisibilityMode = NavigationBarView.LabelVisibilityLabeled;
            }
        }

        /// <summary>
        /// Scans the menu for buttonId and sets SelectedItemId only when it is found, so an unknown
        /// id leaves the current selection unchanged.
        /// </summary>
        void CheckItem(int buttonId)
        {
            int itemIndex = -1;
            for (int i = 0; i < Menu.Size(); i++)
            {
                IMenuItem item = Menu.GetItem(i);
                if (item.ItemId == buttonId)
                {
                    itemIndex = i;
                    break;
                }
            }
            if (itemIndex != -1)
            {
                SelectedItemId = buttonId;
            }
        }

        public void retextSize(float input)
        {
        }

        /// <summary>
        /// Method-style accessor for the same Menu property.
        /// </summary>
        public IMenu getMenu()
        {
            return this.Menu;
        }
    }
}
