using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace ConversationBase
{
    /// <summary>
    /// Base class for search filters and options.
    /// </summary>
    [Serializable]
    public class SearchListItemBase
    {
        /// <summary>
        /// Parameterless constructor kept for serialization and XAML use.
        /// </summary>
        public SearchListItemBase() { }

        /// <summary>
        /// ToString is the Name.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        public string Name { get; set; }
        public int Value { get; set; }
        public Type EnumType { get; set; }
        /// <summary>
        /// Value holds the enum's integer; T should be the enum type the item was built for.
        /// </summary>
        public T GetEnumValue<T>()
        {
            return EnumExtensions.ToEnum<T>( Value );
        }

        public SearchListItemBase( Type enumType )
        {
            EnumType = enumType;
        } 

        /// <summary>
        /// This method selects items based on the enum.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="itemsToSelect"></param>
        public static void SetSelectedListItems<T>( ListBox list, IEnumerable<T> itemsToSelect )
        {
            // Any previous selection is cleared first, so the list ends with exactly the matching
            // items.
            list.SelectedItems.Clear();
            foreach ( T item in itemsToSelect )
            {
                foreach ( SearchListItemBase listItem in list.Items )
                {
                    if ( listItem.GetEnumValue<T>().Equals( item ) )
                    {
                        list.SelectedItems.Add( listItem );
                        // Only the first item with a given enum value is selected.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This method enables list items based on the enum.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="itemsToEnable"></param>
        public static void SetEnabledListItems<T>( ListBox list, IEnumerable<T> itemsToEnable )
        {
            foreach ( SearchListItemBase listItem in list.Items )
            {
                // Containers exist only for generated (e.g. visible, realised) items; items
                // without one are left unchanged.
                ListBoxItem lbItem = ( ListBoxItem ) list.ItemContainerGenerator.ContainerFromItem( listItem );
                if ( lbItem != null )
                    lbItem.IsEnabled = itemsToEnable.Contains( listItem.GetEnumValue<T>() );
            }
        }
    }
}
