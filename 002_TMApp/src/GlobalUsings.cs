// The view models written without using lines (UcResultList, UcTmMain, UcVsCard[UseClass],
// ViewModelCleanupBehavior, the older grid screens' view models) take these.
global using System.Collections.ObjectModel;
global using System.Windows;
global using log4net;
global using Microsoft.Xaml.Behaviors;
global using Prism.Commands;
global using Prism.Dialogs;
global using Prism.Ioc;
global using Prism.Mvvm;
global using Prism.Navigation.Regions;
global using TMApp.Extentions;
global using TMApp.Models;
global using TMApp.Properties;
global using Unity;
global using System.Data.SQLite;
global using System.Globalization;
global using TMApp.Models.Print;
global using TMApp.Views.Dialogs;
global using PageMediaSizeName = System.Printing.PageMediaSizeName;
global using PageOrientation = System.Printing.PageOrientation;
global using DataGridCellInfo = System.Windows.Controls.DataGridCellInfo;
