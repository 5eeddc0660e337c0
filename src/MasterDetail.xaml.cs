/*
 * Builds a side menu with a single Lecturas entry and opens Lecturas as the detail. Picking an
 * entry creates a new page of its TargetType through the parameterless constructor, in a fresh
 * NavigationPage that drops the previous stack. It then closes the menu.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Welvano
{
    public partial class MasterDetail : MasterDetailPage
    {
        public MasterDetail()
        {
            InitializeComponent();
            lstMenu.ItemsSource = new List<MasterPageItem>
            {
                new MasterPageItem { Title = "Lecturas", TargetType = typeof(Lecturas) }
            };
            Detail = new NavigationPage(new Lecturas());
        }

        private void LstMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is MasterPageItem item)
            {
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                IsPresented = false;
            }
        }
    }
}
