using System;
using System.Linq;
using System.Reflection;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    /// <summary>
    /// The local save path of a guest: a line typed in the editor is saved when the caret leaves it
    /// and is there after a new start.
    /// </summary>
    public class StartTests : IDisposable
    {
        TestApp m_app = new TestApp();

        public void Dispose()
        {
            m_app.Dispose();
        }

        // Program.Main without the message loop, for a guest
        MainForm start()
        {
            return m_app.start(new CAppConf() { bNotLoginClick = true });
        }

        [Fact]
        public void ALineTypedIsSavedWhenTheCaretLeavesItAndIsThereAfterANewStart()
        {
            MainForm form = start();
            Assert.Single(ModelData.modelMain.data);
            EditorLineControl line = form.mainEditor.Controls.OfType<EditorLineControl>().First(m => m.IndexInParent == 1);
            CTextBox box = (CTextBox)typeof(EditorLineControl).GetField("textBox1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(line);
            box.Text = "a note";
            line.Ctr_TextChanged(box, EventArgs.Empty);
            line.Ctr_LostFocus(box, EventArgs.Empty);
            CTreadUpLoad.stop();
            form.notifyIcon.Visible = false;

            start();
            Assert.Equal(new[] { "", "a note" }, ModelData.modelMain.data[0].data.listLines.Select(m => m.text));
            Assert.Same(ModelData.modelMain.data[0].data, FormFactory.getMainForm().mainEditor.data);
        }
    }
}
