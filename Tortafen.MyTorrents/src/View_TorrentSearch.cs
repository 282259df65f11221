/*
 * Searches torrent sites and hands a chosen result to the client. One TorrentSearchEngine is
 * created on the first page load and kept with the current engine, sort name and term. The three
 * buttons change these through menu and keyboard dialogs, and each change reruns Search once a
 * term is set. Search fills the list with TorrentMatch objects in AlbumInfoTag, and selecting one
 * asks for confirmation before StartDownloading. ShowChoices writes the current state into the
 * button labels.
 */
using System;
using System.Collections.Generic;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using Tortafen.TorrentSearch;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Window that searches the engines of MyTorrents.xml: the engine, the sort and the term are
    /// chosen with its buttons, and a chosen result goes to the torrent client. Opened with a
    /// parameter, it searches that term at once.
    /// </summary>
    class View_TorrentSearch : GUIWindow
    {
        [SkinControlAttribute(2)]
        protected GUIButtonControl buttonEngine = null;
        [SkinControlAttribute(3)]
        protected GUIButtonControl buttonSort = null;
        [SkinControlAttribute(4)]
        protected GUIButtonControl buttonBack = null;
        [SkinControlAttribute(5)]
        protected GUIListControl resultList = null;
        [SkinControlAttribute(6)]
        protected GUIButtonControl buttonSearch = null;

        /// <summary>
        /// Built once for the window's lifetime, so the chosen engine and sort survive leaving and
        /// reopening the window.
        /// </summary>
        private TorrentSearchEngine _searchEngine;
        private ITorrentSearch _engine;
        private string _sort;
        /// <summary>
        /// Empty means no term yet; button changes do not search while it stays empty.
        /// </summary>
        private string _term = "";

        public override int GetID
        {
            get { return (int)Window.WINDOW_MYTORRENTS_SEARCH; }
            set { }
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_TorrentSearch.xml");
        }

        protected override void OnPageLoad()
        {
            base.OnPageLoad();
            if (_searchEngine == null)
            {
                _searchEngine = new TorrentSearchEngine(Configuration.Instance().Settings["TorrentSearch.Config"] as string);
                // The configuration must list at least one engine, since the first one is selected
                // here.
                SelectEngine(_searchEngine.Engines[0]);
            }
            // A window opened with a parameter takes it as the term and searches before the labels
            // are drawn.
            if (_loadParameter != null)
            {
                _term = _loadParameter;
                Search();
            }
            ShowChoices();
        }

        /// <summary>
        /// The engine, with its first sort.
        /// </summary>
        private void SelectEngine(ITorrentSearch engine)
        {
            _engine = engine;
            // An engine with no sorts gets the name Default, which matches none of its sorts, so
            // XmlTorrentSearch keeps the site's order.
            _sort = engine.SortMethods().Count > 0 ? engine.SortMethods()[0] : "Default";
        }

        private void ShowChoices()
        {
            buttonEngine.Label = "Engine: " + _engine.Name;
            buttonSort.Label = "Sort: " + _sort;
            buttonSearch.Label = "Search: " + _term;
        }

        /// <summary>
        /// Lists the matches of the term; a failed search is logged and shown.
        /// </summary>
        private void Search()
        {
            // Cleared first so a failed search leaves no earlier results behind.
            resultList.Clear();
            try
            {
                TorrentMatchList matches = _engine.Search(_term, _sort, null);
                Log.Instance().Print(string.Format("Search {0} on {1} Sort {2} Count {3}", _term, _engine.Name, _sort, matches.Count));
                foreach (TorrentMatch match in matches)
                {
                    GUIListItem item = new GUIListItem(match.Title);
                    // Size is cast to whole bytes for UnitConvert; the second label reads as the
                    // size, then the seed and leecher counts.
                    item.Label2 = string.Format("{0}, seeds {1}, leechers {2}", UnitConvert.SizeToString((long)match.Size), match.Seed, match.Leech);
                    item.AlbumInfoTag = match;
                    resultList.Add(item);
                }
            }
            catch (Exception ex)
            {
                Log.Instance().Print(ex);
                GUIDialogNotify dlg = (GUIDialogNotify)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_NOTIFY);
                dlg.Reset();
                dlg.SetHeading("Search failed");
                dlg.SetText(ex.Message);
                dlg.DoModal(GUIWindowManager.ActiveWindow);
            }
            // Also reached after a failure; the placeholder row has no tag, so selecting it starts
            // no download.
            if (resultList.ListItems.Count == 0)
            {
                resultList.Add(new GUIListItem("No results."));
            }
            resultList.SelectedListItemIndex = 0;
        }

        /// <summary>
        /// The index of the entry chosen in the menu dialog, or -1.
        /// </summary>
        private int Choose(string heading, IEnumerable<string> entries)
        {
            GUIDialogMenu dlg = (GUIDialogMenu)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_MENU);
            dlg.Reset();
            dlg.SetHeading(heading);
            foreach (string entry in entries)
            {
                dlg.Add(entry);
            }
            dlg.DoModal(GetID);
            // An index into entries in the order they were added, so callers index their own lists
            // with it.
            return dlg.SelectedLabel;
        }

        protected override void OnClicked(int controlId, GUIControl control, MediaPortal.GUI.Library.Action.ActionType actionType)
        {
            if (control == buttonBack)
            {
                GUIWindowManager.ShowPreviousWindow();
            }
            if (control == buttonEngine)
            {
                // ConvertAll keeps the order of Engines, so the index picks the matching engine;
                // SelectEngine then resets the sort to that engine's first.
                int chosen = Choose("Search engine", _searchEngine.Engines.ConvertAll(e => e.Name));
                if (chosen >= 0) SelectEngine(_searchEngine.Engines[chosen]);
            }
            if (control == buttonSort)
            {
                int chosen = Choose("Sort", _engine.SortMethods());
                if (chosen >= 0) _sort = _engine.SortMethods()[chosen];
            }
            if (control == buttonSearch)
            {
                VirtualKeyboard keyboard = (VirtualKeyboard)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_VIRTUAL_KEYBOARD);
                keyboard.Reset();
                keyboard.Text = _term;
                keyboard.DoModal(GetID);
                if (keyboard.IsConfirmed) _term = keyboard.Text;
            }
            // Runs after any of the three buttons, even when its dialog was cancelled, so the same
            // search is fetched again.
            if ((control == buttonEngine || control == buttonSort || control == buttonSearch) && _term != "")
            {
                Search();
            }
            ShowChoices();
            if (control == resultList && actionType == MediaPortal.GUI.Library.Action.ActionType.ACTION_SELECT_ITEM)
            {
                TorrentMatch match = resultList.SelectedListItem.AlbumInfoTag as TorrentMatch;
                if (match != null && Confirm(match.Title))
                {
                    // Besides the URL, the match's cookie from the search's login and its id go to
                    // the client.
                    TorrentEngine.Instance().StartDownloading(match.Url, "", Convert.ToBoolean(Configuration.Instance().Settings["Torrent.Notifications"]), match.cookie, match.Id, "", "", "");
                }
            }
            base.OnClicked(controlId, control, actionType);
        }

        private bool Confirm(string title)
        {
            GUIDialogYesNo dlg = (GUIDialogYesNo)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_YES_NO);
            dlg.Reset();
            dlg.SetHeading("Download torrent?");
            dlg.SetLine(1, title);
            dlg.DoModal(GetID);
            return dlg.IsConfirmed;
        }
    }
}
