// Stand-in for the KnightsWarriorAutoupdater library, which cannot be had here. It keeps only the
// members the program calls: the constructor, config.ServerUrl and Update(string). Update reads the
// update list it is given and shows the version and files it names; it downloads and installs
// nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace KnightsWarriorAutoupdater
{
    public class Config
    {
        /// <summary>
        /// Address of the update list: the server named by JYQ_SERVER, path update/list.xml.
        /// Empty when the variable is not set.
        /// </summary>
        public string ServerUrl;

        public Config()
        {
            string server = Environment.GetEnvironmentVariable("JYQ_SERVER");
            ServerUrl = string.IsNullOrEmpty(server) ? string.Empty : server.TrimEnd('/') + "/update/list.xml";
        }
    }

    public class AutoUpdater
    {
        public Config config = new Config();
        private Point m_pos;
        private double m_scale;
        private bool m_bForce;

        public AutoUpdater(Point pos, double scale, bool bForce)
        {
            m_pos = pos;
            m_scale = scale <= 0 ? 1 : scale;
            m_bForce = bForce;
        }

        /// <summary>
        /// xml: &lt;updateFiles&gt;&lt;file path="" url="" lastver="" size="" /&gt;...&lt;/updateFiles&gt;
        /// </summary>
        public void Update(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            Version version = new Version(0, 0);
            List<string> files = new List<string>();
            foreach (XmlElement file in doc.SelectNodes("//file"))
            {
                string ver = file.GetAttribute("lastver");
                Version v;
                if (Version.TryParse(ver, out v) && v > version)
                {
                    version = v;
                }
                files.Add(file.GetAttribute("path") + "  " + ver + "  " + file.GetAttribute("size"));
            }
            string text = (m_bForce ? "当前版本过低，必须更新到新版本 " : "发现新版本 ") + version + "\r\n\r\n" + string.Join("\r\n", files);

            Form form = new Form();
            form.Text = "软件更新";
            form.Name = "AutoUpdater";
            form.StartPosition = FormStartPosition.Manual;
            form.Location = m_pos;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.TopMost = true;
            form.ClientSize = new Size((int)(360 * m_scale), (int)(200 * m_scale));
            Label label = new Label();
            label.Text = text;
            label.Location = new Point((int)(12 * m_scale), (int)(12 * m_scale));
            label.Size = new Size((int)(336 * m_scale), (int)(140 * m_scale));
            Button button = new Button();
            button.Text = "确定";
            button.Size = new Size((int)(80 * m_scale), (int)(28 * m_scale));
            button.Location = new Point((int)(268 * m_scale), (int)(160 * m_scale));
            button.Click += (s, e) => form.Close();
            form.Controls.Add(label);
            form.Controls.Add(button);
            form.AcceptButton = button;
            form.Show();
        }
    }
}
