/*
 * The borderless, transparent, topmost window that holds the pop-ups of a NotificationListViewModel,
 * each shown by a NotificationView. It sizes to its content, so with no pop-up nothing shows, and
 * it stands in the view model's ScreenCorner of the work area that the view model's DisplayChoice
 * picks. Placing starts once the window is loaded, since the screen helpers read the DPI from the
 * shown main window, and runs again when the corner, the display or the window's size change.
 */
using System.ComponentModel;
using System.Windows;

namespace CyraRa
{
    /// <summary>
    /// Interaction logic for NotificationListView.xaml
    /// </summary>
    public partial class NotificationListView : Window
    {
        private NotificationListViewModel viewModel;

        public NotificationListView()
        {
            InitializeComponent();
            ViewModel = new NotificationListViewModel();

            Loaded += (o, e) => place();
            SizeChanged += (o, e) => place();
        }

        public NotificationListViewModel ViewModel
        {
            get { return viewModel; }
            set {
                if (viewModel != null) viewModel.PropertyChanged -= onViewModelChanged;
                viewModel = value;
                viewModel.PropertyChanged += onViewModelChanged;
                DataContext = viewModel;
            }
        }

        private void onViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            place();
        }

        private void place()
        {
            if (!IsLoaded) return;

            var area = ViewModel.DisplayChoice == DisplayChoice.Primary
                ? WindowHelpers.GetPrimaryScreenCoordinates()
                : WindowHelpers.GetScreenFromProcess(NativeMethods.GetParentProcessId());
            var corner = ViewModel.ScreenCorner;

            Left = (corner == ScreenCorner.TopLeft || corner == ScreenCorner.BottomLeft)
                ? area.Left : area.Right - ActualWidth;
            Top = (corner == ScreenCorner.TopLeft || corner == ScreenCorner.TopRight)
                ? area.Top : area.Bottom - ActualHeight;
        }
    }
}
