using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TValueApp.Infrastructure.Controls
{
    /// <summary>
    /// Finds a grid's cells and a cell's grid in the visual tree.
    /// </summary>
    public static class DataGridHelper
    {
        /// <summary>
        /// The nearest ancestor of the given type, or null.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return (T)parent;
        }

        /// <summary>
        /// The cell of the row in the column at that display position, or null if the row or the
        /// cell has not been made yet.
        /// </summary>
        public static DataGridCell GetCell(DataGrid grid, DataGridRow row, int columnIndex)
        {
            if (row == null)
            {
                return null;
            }
            DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(row);
            if (presenter == null)
            {
                return null;
            }
            // The presenter holds one cell per column in the order of grid.Columns, which the user
            // may show in another order.
            int cellIndex = grid.Columns.IndexOf(grid.ColumnFromDisplayIndex(columnIndex));
            return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(cellIndex);
        }

        /// <summary>
        /// The cell of the row at that index in the column at that display position, or null.
        /// </summary>
        public static DataGridCell GetCell(DataGrid grid, int rowIndex, int columnIndex)
        {
            DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            return GetCell(grid, row, columnIndex);
        }

        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
