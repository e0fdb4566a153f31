/*
 * Tracks which right-side lighting panel is shown and exposes a command that switches it, raising
 * change notifications for bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System.Windows.Controls;
using VelocityX.Areas.Lighting;
using VelocityX.ViewModel;

namespace VelocityX.Pages
{
    public class GPU_Lighting_Page_Switcher :  ObservableObject
    {
        private RightPage _RightPageID;
        public RightPage RightPageID
        {
            get { return _RightPageID; }
            set { SetProperty(ref _RightPageID, value); }
        }

        public GPU_Lighting_Page_Switcher()
        {
            CMDChangePage = new RelayCommand<RightPage>(ChangePage);
        }

        public RelayCommand<RightPage> CMDChangePage { get; }

        /// <summary>
        /// SetProperty notifies only on a changed value, so clearing first makes the second
        /// assignment notify unless newPage is none, even when reselecting the current page.
        /// </summary>
        public void ChangePage(RightPage newPage)
        {
            RightPageID = RightPage.none; // This will ensure the transition animation for the lighting panel happens (it's a bit of a hack but it gets the job done)
            RightPageID = newPage;
        }
    }
}
