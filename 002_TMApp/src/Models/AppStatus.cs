/*
 * Holds the application's runtime state as Prism bindable objects, so bound views refresh when a
 * value changes: the app name, two integer status values, the DataSource string, the print preview
 * and AutoSetReferee flags, and five action slots. Each action slot is an ActionControl that
 * bundles enabled and visible flags with a delegate, so one object drives both the state and the
 * behaviour of a command. GameStart and Settings are the two values AppStatusMethod writes to the
 * database.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using TMApp.Models;
using TMApp.Models.Database;
using TMApp.Extentions;
using TMApp.ViewModels;
using System.Data.SQLite;
using Prism.Mvvm;

namespace TMApp.Models
{
    public class AppStatus : BindableBase,IAppStatus
    {
        public string AppName
        {
            get => appName;
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current one; every property in this file follows the same pattern.
            set => SetProperty(ref appName, value);
        }
        private string appName;

        /// <summary>
        /// Written, together with Settings, by AppStatusMethod.SetValue, which casts both to int
        /// for its SQL parameters.
        /// </summary>
        public int GameStart
        {
            get => gameStart;
            set => SetProperty(ref gameStart, value);
        }
        private int gameStart;



        public int Settings
        {
            get => settings;
            set => SetProperty(ref settings, value);
        }
        private int settings;


        public string DataSource
        {
            get => dataSource;
            set => SetProperty(ref dataSource, value);
        }
        private string dataSource = string.Empty;


        public bool PrintPreview
        {
            get => printPreview;
            set => SetProperty(ref printPreview, value);
        }
        private bool printPreview;


        public bool AutoSetReferee
        {
            get => autoSetReferee;
            set => SetProperty(ref autoSetReferee, value);
        }
        private bool autoSetReferee;

        public ActionControl PlayerSelectAction
        {
            get => playerSelectAction;
            set => SetProperty(ref playerSelectAction, value);
        }
        /// <summary>
        /// Each slot starts with its own instance, so bindings to its flags work before any
        /// assignment; those flags start false.
        /// </summary>
        private ActionControl playerSelectAction = new();

        public ActionControl PlayerAllDeleteAction
        {
            get => playerAllDeleteAction;
            set => SetProperty(ref playerAllDeleteAction, value);
        }
        private ActionControl playerAllDeleteAction = new();

        public ActionControl PlayerAutoPositionAction
        {
            get => playerAutoPositionAction;
            set => SetProperty(ref playerAutoPositionAction, value);
        }
        private ActionControl playerAutoPositionAction = new();

        public ActionControl PlayerPositionAllClearAction
        {
            get => playerPositionAllClearAction;
            set => SetProperty(ref playerPositionAllClearAction, value);
        }
        private ActionControl playerPositionAllClearAction = new();

        public ActionControl PlayerReLocationAction
        {
            get => playerReLocationAction;
            set => SetProperty(ref playerReLocationAction, value);
        }
        private ActionControl playerReLocationAction = new();

    }

    public class ActionControl : BindableBase
    {
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }
        private bool isEnabled;

        public bool IsVisibility
        {
            get => isVisibility;
            set => SetProperty(ref isVisibility, value);
        }
        private bool isVisibility; 

        /// <summary>
        /// Starts null and is only stored here, so whoever invokes it must check that it has been
        /// set.
        /// </summary>
        public Action ActionProc
        {
            get => actionProc;
            set => SetProperty(ref actionProc, value);
        }
        private Action actionProc;

    }

}
