using System.Windows.Forms;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// The settings dialog: a field for each setting of Configuration.Keys; OK writes them back
    /// into the configuration.
    /// </summary>
    public class SettingsForm : Form
    {
        private Configuration _configuration;
        private TextBox _pluginName = new TextBox();
        private TextBox _server = new TextBox();
        private TextBox _port = new TextBox();
        private TextBox _user = new TextBox();
        private TextBox _password = new TextBox();
        private ComboBox _backend = new ComboBox();
        private CheckBox _notifications = new CheckBox();

        /// <summary>
        /// OK writes into configuration.Settings. Cancel leaves every setting as it was.
        /// </summary>
        public SettingsForm(ref Configuration configuration)
        {
            _configuration = configuration;
            Text = "MyTorrents settings";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;

            _password.UseSystemPasswordChar = true;
            _backend.DropDownStyle = ComboBoxStyle.DropDownList;
            _backend.Items.AddRange(new object[] { "uTorrent", "Azureus" });
            _notifications.Text = "Notify when a download starts";
            _notifications.AutoSize = true;

            // fields, names and Configuration.Keys are matched by index. All three must keep the
            // same order, and Configuration.Keys needs at least seven entries.
            Control[] fields = { _pluginName, _server, _port, _user, _password, _backend, _notifications };
            string[] names = { "Plug-in name", "Server", "Port", "User", "Password", "Backend", "Notifications" };
            TableLayoutPanel table = new TableLayoutPanel();
            table.AutoSize = true;
            table.ColumnCount = 2;
            table.Padding = new Padding(8);
            for (int i = 0; i < fields.Length; i++)
            {
                // A setting that is missing or not a string shows as an empty field.
                string value = configuration.Settings[Configuration.Keys[i]] as string ?? "";
                fields[i].Name = Configuration.Keys[i];
                fields[i].Width = 200;
                // The check box's Text is its caption, so its value is applied as Checked below
                // instead.
                if (fields[i] != _notifications) fields[i].Text = value;
                table.Controls.Add(new Label { Text = names[i], AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
                table.Controls.Add(fields[i], 1, i);
            }
            // Only "true", in any letter case, ticks the box. A missing setting or any other value
            // leaves it unticked.
            _notifications.Checked = (configuration.Settings["Torrent.Notifications"] as string ?? "").ToLower() == "true";

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // WriteBack runs on the click itself, before the form closes with DialogResult.OK.
            ok.Click += delegate { WriteBack(); };
            FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            table.Controls.Add(buttons, 1, fields.Length);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The keys are written here by name but read through Configuration.Keys in the
        /// constructor. Both must name the same seven settings.
        /// </summary>
        private void WriteBack()
        {
            _configuration.Settings["Torrent.PluginName"] = _pluginName.Text;
            _configuration.Settings["uTorrent.Server.IP"] = _server.Text;
            _configuration.Settings["uTorrent.Server.Port"] = _port.Text;
            _configuration.Settings["uTorrent.Username"] = _user.Text;
            _configuration.Settings["uTorrent.Password"] = _password.Text;
            _configuration.Settings["uTorrent.Backend"] = _backend.Text;
            // bool.ToString gives "True" or "False", which the case-insensitive read in the
            // constructor accepts.
            _configuration.Settings["Torrent.Notifications"] = _notifications.Checked.ToString();
        }
    }
}
