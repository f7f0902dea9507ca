namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using Microsoft.Practices.Prism.Events;
    using TValueApp.Infrastructure;
    using TValueApp.Infrastructure.Controls;
    using TValueApp.Infrastructure.Events;
    using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;
    using TValueApp.Desktop.Properties;

    /// <summary>
    /// Interaction logic for OptionsDialog.xaml
    /// </summary>
    public partial class OptionsDialog : Window
    {
        /// <summary>
        /// User input property of "Options" object.
        /// </summary>
        private OptionsVM viewmodel;
        
        /// <summary>
        /// Service to enable publishing and subscribing to events.
        /// </summary>
        private EventAggregator eventAggregator;

        /// <summary>
        /// Held as the concrete type because the dialog position properties are read and written on
        /// it.
        /// </summary>
        SingletonTValueEngineService tvalueEngineService;

        /// <summary>
        /// Initializes a new instance of the OptionsDialog class.
        /// </summary>
        /// <param name="viewmodel">The user input property of the 
        /// "Options" object.</param>
        /// <param name="eventAggregator">The eventAggregator service used to 
        /// publish and subscribe to T-Value events.</param>
        public OptionsDialog(OptionsVM viewmodel, IEventAggregator eventAggregator, ISingletonTValueEngineService tvalueEngineService)
        {
            this.InitializeComponent();
            this.viewmodel = viewmodel;
            this.DataContext = viewmodel;
            // SelectedItems is a live list, so handing it over now also covers a remove before the
            // first selection change.
            this.viewmodel.PositiveSelectionChangedCommand.Execute(this.PositiveEventDataGrid.SelectedItems);
            this.viewmodel.NegativeSelectionChangedCommand.Execute(this.NegativeEventDataGrid.SelectedItems);
            // The cast throws if the injected service is not a SingletonTValueEngineService.
            this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
            // The view model raises these events after changing its collections, so the grids can
            // move focus and start editing the new or remaining row.
            this.viewmodel.NewEventGroupAdded += new EventHandler(this.viewmodel_NewEventGroupAdded);
            this.viewmodel.PositiveCashFlowEventAdded += new EventHandler(this.viewmodel_PositiveCashFlowEventAdded);
            this.viewmodel.NegativeCashFlowEventAdded += new EventHandler(this.viewmodel_NegativeCashFlowEventAdded);

            this.viewmodel.PositiveCashFlowEventRemoved += new EventHandler(this.viewmodel_PositiveCashFlowEventRemoved);
            this.viewmodel.NegativeCashFlowEventRemoved += new EventHandler(this.viewmodel_NegativeCashFlowEventRemoved);
            // Position is saved on Closing, while RestoreBounds still reflects the window.
            this.Closing += new System.ComponentModel.CancelEventHandler(Options_Closing);
            // The cast throws if the injected aggregator is not the concrete EventAggregator.
            this.eventAggregator = (EventAggregator)eventAggregator;
        }

        /// <summary>
        /// saves the options window position before closing.
        /// </summary>
        /// <param name="sender">Represents the object the event handler is attached to.</param>
        /// <param name="e">An argument for the event.</param>
        private void Options_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // RestoreBounds is used rather than Top and Left so a minimized or maximized dialog
            // still saves its normal position.
            tvalueEngineService.OptionsDialogTop = this.RestoreBounds.Top;
            tvalueEngineService.OptionsDialogLeft = this.RestoreBounds.Left;
        }

        /// <summary>
        /// Method to scroll to the most recently added negative event.
        /// </summary>
        /// <param name="sender">Object that received the event.</param>
        /// <param name="e">Represents the event object.</param>
        private void viewmodel_NegativeCashFlowEventAdded(object sender, EventArgs e)
        {
            // Column 0 becomes current so UpdateFocusedItemToSelected starts editing the first
            // cell of the selected row.
            this.NegativeEventDataGrid.CurrentColumn = this.NegativeEventDataGrid.Columns[0];
            this.NegativeEventDataGrid.ScrollIntoView(this.NegativeEventDataGrid.SelectedItem);
            UpdateFocusedItemToSelected(this.NegativeEventDataGrid);
        }

        /// <summary>
        /// Method to scroll to the most recently added positive event.
        /// </summary>
        /// <param name="sender">Object that received the event.</param>
        /// <param name="e">Represents the event object.</param>
        private void viewmodel_PositiveCashFlowEventAdded(object sender, EventArgs e)
        {
            this.PositiveEventDataGrid.CurrentColumn = this.PositiveEventDataGrid.Columns[0];
            this.PositiveEventDataGrid.ScrollIntoView(this.PositiveEventDataGrid.SelectedItem);
            UpdateFocusedItemToSelected(this.PositiveEventDataGrid);
        }

        /// <summary>
        /// Method to scroll to the most recently removed negative event.
        /// </summary>
        /// <param name="sender">Object that received the event.</param>
        /// <param name="e">Represents the event object.</param>
        private void viewmodel_NegativeCashFlowEventRemoved(object sender, EventArgs e)
        {
            this.NegativeEventDataGrid.CurrentColumn = this.NegativeEventDataGrid.Columns[0];
            this.NegativeEventDataGrid.ScrollIntoView(this.NegativeEventDataGrid.SelectedItem);
            UpdateFocusedItemToSelected(this.NegativeEventDataGrid);
        }

        /// <summary>
        /// Method to scroll to the most recently removed positive event. 
        /// </summary>
        /// <param name="sender">Object that received the event.</param>
        /// <param name="e">Represents the event object.</param>
        private void viewmodel_PositiveCashFlowEventRemoved(object sender, EventArgs e)
        {
            this.PositiveEventDataGrid.CurrentColumn = this.PositiveEventDataGrid.Columns[0];
            this.PositiveEventDataGrid.ScrollIntoView(this.PositiveEventDataGrid.SelectedItem);
            UpdateFocusedItemToSelected(this.PositiveEventDataGrid);
        }

        /// <summary>
        /// Method to scroll to the most recently added item in the Existing Event Group pane of the Option Panel.
        /// </summary>
        /// <param name="sender">Object that received the event.</param>
        /// <param name="e">Represents the event object.</param>
        private void viewmodel_NewEventGroupAdded(object sender, EventArgs e)
        {
            // No current column is set here, so editing starts only if the grid already has one.
            this.GroupDataGrid.ScrollIntoView(this.GroupDataGrid.SelectedItem);
            UpdateFocusedItemToSelected(this.GroupDataGrid);
        }

        /// <summary>
        /// Method to get the new default directory from a file system dialog box.
        /// </summary>
        /// <param name="sender">Object associated with the action.</param>
        /// <param name="e">Represents the event object.</param>
        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog defaultDialog = new System.Windows.Forms.FolderBrowserDialog();
            // The browser opens at the stored default folder, not at whatever is typed in the text
            // box.
            defaultDialog.SelectedPath = Settings.Default.DefaultFileLocation;
            System.Windows.Forms.DialogResult result = defaultDialog.ShowDialog();
            // Cancel leaves the text box unchanged; only OK copies the chosen path.
            if (result == System.Windows.Forms.DialogResult.OK)
                TextBoxDefaultDirectory.Text = defaultDialog.SelectedPath;
      
        }

        /// <summary>
        /// Allows one to navigate the variables spreadsheet window with keyboard tabs and up/down arrows.
        /// </summary>
        /// <param name="sender">Object associated with the action.</param>
        /// <param name="e">Represents the event object.</param>
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            DataGridCell senderCell = sender as DataGridCell;

            // The handler is attached to cells, so the owning grid is found by walking up the
            // visual tree.
            DataGrid dataGrid = DataGridHelper.FindVisualParent<DataGrid>(senderCell);

            if (dataGrid != null && dataGrid.Items != null)
            {
                if (e.Key == Key.Up)
                {
                    // The edit is committed before moving so the typed value is not lost when the
                    // current item changes.
                    dataGrid.CommitEdit();
                    dataGrid.Items.MoveCurrentToPrevious();
                    // Moving past either end is clamped, so Up on the first row and Down on the
                    // last row stay put.
                    if (dataGrid.Items.IsCurrentBeforeFirst)
                        dataGrid.Items.MoveCurrentToFirst();
                }

                if (e.Key == Key.Down)
                {
                    dataGrid.CommitEdit();
                    dataGrid.Items.MoveCurrentToNext();
                    if (dataGrid.Items.IsCurrentAfterLast)
                        dataGrid.Items.MoveCurrentToLast();
                }
            }

            // Return is turned into a Tab key-down on the focused element, so Enter moves to the
            // next field instead of committing the row.
            if (e.Key == Key.Return)
            {
                IInputElement focusedelement = Keyboard.FocusedElement;

                // Raising the event on the focused element requires it to be a Visual for
                // PresentationSource.FromVisual.
                focusedelement.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual((Visual)focusedelement),0, Key.Tab) { RoutedEvent = Keyboard.KeyDownEvent });
                e.Handled = true;
            }
        }

        /// <summary>
        /// Used by Column headers to select a cell then begin editting of it.
        /// </summary>
        /// <param name="sender">Object associated with the action.</param>
        /// <param name="e">Represents the event object.</param>
        private void FocusSelectedCell(object sender, SelectedCellsChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                if (dataGrid.SelectedItem != null)
                {
                    // Focus always goes to the first column's cell of the selected row;
                    // GetCellContent returns null for rows not realized.
                    FrameworkElement element = dataGrid.Columns[0].GetCellContent(dataGrid.SelectedItem);
                    DataGridCell gridcell = element != null ? element.Parent as DataGridCell : null;

                    if (gridcell != null)
                        gridcell.Focus();
                }
            }
        }

        /// <summary>
        /// Helper method to scroll to the vertical position of the selected item and its selected subitem.
        /// </summary>
        /// <param name="CustomDG">The datagrid containing the selected items.</param>
        private void UpdateFocusedItemToSelected(DataGrid CustomDG)
        {
            // UpdateLayout forces row containers to be generated after ScrollIntoView, otherwise
            // ContainerFromItem can return null.
            CustomDG.UpdateLayout();
            if (CustomDG != null)
            {
                if (CustomDG.SelectedItem != null && CustomDG.CurrentColumn != null)
                {
                    DataGridRow row = (DataGridRow)CustomDG.ItemContainerGenerator.ContainerFromItem(CustomDG.SelectedItem);

                    DataGridCell selectedcell = DataGridHelper.GetCell(CustomDG, row, CustomDG.CurrentColumn.DisplayIndex);
                    if (selectedcell != null)
                    {

                        selectedcell.Focus();
                        CustomDG.BeginEdit();
                        // If the current column's cell does not enter edit mode, editing falls
                        // back to the first cell of the same row.
                        if (!selectedcell.IsEditing)
                        {
                            selectedcell = DataGridHelper.GetCell(CustomDG, row.GetIndex(), 0);
                            selectedcell.Focus();
                            CustomDG.BeginEdit();
                        }
                    }
                }
            }
        }

        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;

            GridColumnFastEdit(cell, e);
        }

        private void DataGridCell_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;

            GridColumnFastEdit(cell, e);
        }

        private static void GridColumnFastEdit(DataGridCell cell, RoutedEventArgs e)
        {
            // Cells already editing or read-only are left alone, so a click or keystroke there
            // keeps its normal handling.
            if (cell == null || cell.IsEditing || cell.IsReadOnly)
                return;
            DataGrid dataGrid = DataGridHelper.FindVisualParent<DataGrid>(cell);
            if (dataGrid == null) return;

            // Focusing the cell on the first click or keystroke lets the grid begin editing
            // without an extra click.
            if (!cell.IsFocused)
            {
                cell.Focus();
            }
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        { 
            TextBox myTextBox = (TextBox)sender;
            myTextBox.Focus();
            myTextBox.SelectAll();
            // The loaded text is kept in Tag as the value to restore if the binding later reports
            // an error.
            myTextBox.Tag=myTextBox.Text;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {

            TextBox myTextBox = (TextBox)sender;
            BindingExpression bindingExpr = BindingOperations.GetBindingExpression(myTextBox, TextBox.TextProperty);
            // An invalid entry is reverted to the text captured on load instead of leaving the bad
            // value shown.
            if (bindingExpr.HasError)
            {
                myTextBox.Text = (string)myTextBox.Tag;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
            
        {
            
            // The static flag records that the dialog is open; Window_Unloaded clears it again.
            Desktop.ViewModels.Ribbon.FileApplicationMenuVM.isOptionDialogOpen = true;
            // -1 for both coordinates marks that no position was saved yet, so the dialog opens at
            // the owner's top-left.
            if(tvalueEngineService.OptionsDialogTop == -1 && tvalueEngineService.OptionsDialogLeft == -1)
            { 
                // Requires Owner to be set before showing; MainDesktopModule assigns it.
                this.Top = this.Owner.Top; 
                this.Left = this.Owner.Left;
            }
            else
            {
                // An infinite saved coordinate is ignored and the dialog keeps its default
                // placement.
                if (!Double.IsInfinity(tvalueEngineService.OptionsDialogTop) && !Double.IsInfinity(tvalueEngineService.OptionsDialogLeft))
                {
                    this.Top = tvalueEngineService.OptionsDialogTop;
                    this.Left = tvalueEngineService.OptionsDialogLeft;
                }
            }
            
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Window mainWindow = Application.Current.MainWindow;
            Desktop.ViewModels.Ribbon.FileApplicationMenuVM.isOptionDialogOpen = false;
            
            // Every open Shell window gets its document workspace refreshed so changed option
            // names show up in each document.
            foreach(Window win in Application.Current.Windows)
            {
                if(win is Shell)
                {
                    Shell shell = win as Shell;
                    shell.Activate();
                    shell.viewmodel.TValueEngineService.MyWorkspace.RefreshDocumentWorkspace(shell.viewmodel.ParentDocument);
                }
            }
            // The main window is activated last, so it ends up in front after the shells.
            mainWindow.Activate();

            // Closing the options returns the ribbon to the Home tab.
            eventAggregator.GetEvent<ActivateTabRequestEvent>().Publish("Home");
        }

        private void GroupDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            dataGrid.Focus();
        }

        /// <summary>
        /// No XAML hook turns SelectionChanged into a command, so the event grids hand their
        /// SelectedItems to the view model here.
        /// </summary>
        private void PositiveEventDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.viewmodel.PositiveSelectionChangedCommand.Execute(this.PositiveEventDataGrid.SelectedItems);
        }

        private void NegativeEventDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.viewmodel.NegativeSelectionChangedCommand.Execute(this.NegativeEventDataGrid.SelectedItems);
        }

    }

}
