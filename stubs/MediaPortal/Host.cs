// Stand-in for MediaPortal: the console host. It loads a plug-in as MediaPortal does at start,
// opens the plug-in's home window and reads commands from standard input:
//   show       the active window: its buttons, labels and lists (#properties filled in), list
//              rows and the properties its labels name
//   select N   select row N of the window's list
//   click ID   click the control of that id (a click on a list selects its item)
//   menu       the window's context menu
//   back       the previous-menu action
//   setup      the plug-in's configuration (ISetupForm.ShowPlugin)
//   quit
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using MediaPortal.Configuration;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;

namespace MediaPortal
{
    public static class Host
    {
        /// <summary>
        /// mono MediaPortal.exe PLUGIN.dll --skin DIR --config DIR
        /// </summary>
        static void Main(string[] args)
        {
            int skin = Array.IndexOf(args, "--skin");
            int config = Array.IndexOf(args, "--config");
            if (args.Length == 0 || skin < 0 || config < 0)
            {
                Console.WriteLine("Usage: mono MediaPortal.exe PLUGIN.dll --skin DIR --config DIR");
                return;
            }
            ISetupForm plugin = Start(args[0], args[skin + 1], args[config + 1]);
            string command;
            while ((command = Console.ReadLine()) != null && Execute(plugin, command))
            {
            }
        }

        /// <summary>
        /// Registers the dialogs, creates and Inits each public window of the plug-in, adds it to
        /// the window manager and opens the window its ISetupForm names.
        /// </summary>
        public static ISetupForm Start(string pluginFile, string skinFolder, string configFolder)
        {
            // Plug-ins wait on web requests from pool threads, and mono's requests need pool
            // threads of their own to finish: start with enough of them.
            ThreadPool.SetMinThreads(32, 32);
            GUIWindowManager.Reset();
            GUIGraphicsContext.Skin = Path.GetFullPath(skinFolder);
            Config.SetFolder(Config.Dir.Config, Path.GetFullPath(configFolder));
            foreach (GUIWindow dialog in new GUIWindow[] { new GUIDialogNotify(), new GUIDialogMenu(), new GUIDialogYesNo(), new GUIDialogProgress(), new VirtualKeyboard() })
            {
                GUIWindow window = dialog;
                GUIWindowManager.Add(ref window);
            }
            ISetupForm plugin = null;
            foreach (Type type in Assembly.LoadFrom(Path.GetFullPath(pluginFile)).GetExportedTypes())
            {
                if (!typeof(GUIWindow).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) continue;
                GUIWindow window = (GUIWindow)Activator.CreateInstance(type);
                try
                {
                    window.Init();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: {0}.Init: {1}", type.Name, ex.Message);
                }
                GUIWindowManager.Add(ref window);
                plugin = plugin ?? window as ISetupForm;
            }
            GUIWindowManager.ActivateWindow(plugin.GetWindowId());
            return plugin;
        }

        /// <summary>
        /// Runs one command; false for quit. A plug-in's error is printed and the host goes on.
        /// </summary>
        public static bool Execute(ISetupForm plugin, string command)
        {
            string[] words = command.Trim().Split(' ');
            GUIWindow window = GUIWindowManager.GetWindow(GUIWindowManager.ActiveWindow);
            try
            {
                switch (words[0])
                {
                    case "show":
                        Show(window);
                        break;
                    case "select":
                        window.Controls.OfType<GUIListControl>().First().SelectedListItemIndex = int.Parse(words[1]);
                        break;
                    case "click":
                        GUIControl control = window.GetControl(int.Parse(words[1]));
                        if (control == null || control.Disabled)
                            Console.WriteLine("control {0} is {1}", words[1], control == null ? "not there" : "disabled");
                        else
                            window.Click(control);
                        break;
                    case "menu":
                        window.ShowContextMenu();
                        break;
                    case "back":
                        window.OnAction(new GUI.Library.Action(GUI.Library.Action.ActionType.ACTION_PREVIOUS_MENU));
                        break;
                    case "setup":
                        plugin.ShowPlugin();
                        break;
                    case "quit":
                        return false;
                    default:
                        Console.WriteLine("commands: show, select N, click ID, menu, back, setup, quit");
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: {0}", ex.Message);
            }
            return true;
        }

        private static void Show(GUIWindow window)
        {
            Console.WriteLine("window {0}", window.GetID);
            foreach (GUIControl control in window.Controls)
            {
                string text = Regex.Replace(control.Label, @"#[\w.]+", m => GUIPropertyManager.GetProperty(m.Value));
                if (control is GUIListControl)
                {
                    GUIListControl list = (GUIListControl)control;
                    Console.WriteLine("  list {0}: {1}", control.GetID, text);
                    int index = 0;
                    foreach (GUIListItem item in list.ListItems)
                    {
                        Console.WriteLine("  {0} {1}. {2} | {3}", index == list.SelectedListItemIndex ? "*" : " ", index++, item.Label, item.Label2);
                    }
                }
                else
                {
                    Console.WriteLine("  {0} {1}: {2}{3}{4}", control is GUIButtonControl ? "button" : "label", control.GetID, text, control.Disabled ? " (disabled)" : "", control.Visible ? "" : " (hidden)");
                }
            }
            foreach (string property in window.Controls.SelectMany(c => Regex.Matches(c.Label, @"#[\w.]+").Cast<Match>()).Select(m => m.Value).Distinct())
            {
                Console.WriteLine("  {0} = {1}", property, GUIPropertyManager.GetProperty(property));
            }
        }
    }
}
