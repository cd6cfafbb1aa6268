/*
 * Tests drive the main form's note editor directly. Each test builds fresh global model state with
 * editor() and loads its lines into MainEditorControl. It then calls the editor's public
 * operations, or reaches private handlers and fields of EditorLineControl by reflection as user
 * input would. Checks read back three things: the data lines, the line controls laid out for them,
 * and the upload queues. altered() and deleted() stop the upload thread and merge pending and
 * handed-over ids, and assertNextIds checks the nextId chain after structural edits. A second
 * editor() call in one test replaces the form and model, so the earlier editor is no longer used.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    /// <summary>
    /// The note editor (MainEditorControl, EditorLineControl) on the main form's own editor. Lines with
    /// text get server ids ("s0", "s1", ... by position) and nextIds, empty lines are spacers with
    /// temporary ids.
    /// </summary>
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own
        /// TestApp, and Dispose releases it when the test ends.
        /// </summary>
        TestApp m_app = new TestApp();
        MainForm m_form;

        public void Dispose()
        {
            m_app.Dispose();
        }

        MainEditorControl editor(params string[] texts)
        {
            // The global model objects are replaced before MainForm is built, so the form and
            // FormFactory start from this test's data and not from a previous test.
            TestApp.reset();
            ModelData.appConf = new CAppConf() { userKey = "tests-editor" };
            ModelData.setting = new CSetting();
            ModelData.modelMain = new ModelMain();
            ModelTagAndData tag = new ModelTagAndData();
            tag.tag.select = true;
            for (int i = 0; i < texts.Length; i++)
            {
                DataLine line = new DataLine() { text = texts[i] };
                // Empty texts keep the id a new DataLine already has, and the others get "s" plus
                // their position: ("a", "", "c") gives s0, the default id, and s2.
                line.id = texts[i] == "" ? line.id : "s" + i;
                tag.data.listLines.Add(line);
            }
            // Only lines with text are chained, and the last one gets "-1": for ("a", "", "c"),
            // s0.nextId is "s2" and s2.nextId is "-1", while the spacer's nextId is left as it
            // was.
            var full = tag.data.listLines.Where(m => m.text != "").ToList();
            for (int i = 0; i < full.Count; i++)
            {
                full[i].nextId = i + 1 < full.Count ? full[i + 1].id : "-1";
            }
            ModelData.modelMain.data.Add(tag);
            m_form = new MainForm();
            // Only the construction is needed here; the instance itself is not kept.
            new FormFactory(m_form);
            m_form.mainEditor.setData(tag.data);
            return m_form.mainEditor;
        }

        static string texts(MainEditorControl ed)
        {
            // Spacers appear as empty fields, so "a,,d" means a, a spacer, then d.
            return string.Join(",", ed.data.listLines.Select(m => m.text));
        }

        // every line with text points at the next line with text
        static void assertNextIds(MainEditorControl ed)
        {
            // The expected chain is rebuilt from the current list order, so any move or delete
            // that leaves a stale nextId fails here.
            var lines = ed.data.listLines.Where(m => m.text != "").ToList();
            for (int i = 0; i < lines.Count; i++)
            {
                Assert.Equal(i + 1 < lines.Count ? lines[i + 1].id : "-1", lines[i].nextId);
            }
        }

        // ids waiting for upload, once the save has run (it moves them into cIdsUpdate)
        static string[] altered()
        {
            // The thread is stopped first so it cannot move or clear ids while they are read.
            // Distinct reports each id once, whether it is still pending or already handed to
            // cIdsUpdate.
            CTreadUpLoad.stop();
            ModelMain m = ModelData.modelMain;
            return m.listAlterIds.Concat(m.cIdsUpdate.listAlterIds).Distinct().ToArray();
        }

        static string[] deleted()
        {
            CTreadUpLoad.stop();
            ModelMain m = ModelData.modelMain;
            return m.listDelIds.Concat(m.cIdsUpdate.listDelIds).Distinct().ToArray();
        }

        static EditorLineControl lineCtr(MainEditorControl ed, int index)
        {
            // IndexInParent is the data index a control shows, not its place in Controls. First
            // throws when no control shows that index, which is why some tests scroll with goLine
            // before looking a line up.
            return ed.Controls.OfType<EditorLineControl>().First(m => m.IndexInParent == index);
        }

        static CTextBox textBox(EditorLineControl line)
        {
            // textBox1 is private and read by reflection, so renaming the field breaks these tests
            // when they run, not when they compile.
            return (CTextBox)typeof(EditorLineControl).GetField("textBox1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(line);
        }

        // what the text box does when the user types: its text changes and the handler runs
        static void type(EditorLineControl line, string text)
        {
            textBox(line).Text = text;
            // The handler is called by hand with a null sender, so it must work without one.
            line.Ctr_TextChanged(null, EventArgs.Empty);
        }

        [Fact]
        public void TextIsCutAt500CharactersAndA501stLineIsRefused()
        {
            MainEditorControl ed = editor("a");
            // 510 characters are typed and the data keeps 500, the length limit for one line.
            type(lineCtr(ed, 0), new string('x', 510));
            Assert.Equal(500, ed.data.listLines[0].text.Length);

            ed = editor(Enumerable.Range(1, 500).Select(m => "line " + m).ToArray());
            // Scrolling near the end makes the editor create the empty control below the last of
            // the 500 lines, at index 500.
            ed.goLine(498);
            EditorLineControl filler = lineCtr(ed, 500);
            // Typing there would make a 501st line. It is refused: the control's text goes back to
            // empty, the count stays 500, and a FormTips window opens.
            type(filler, "one more");
            Assert.Equal("", filler.Text);
            Assert.Equal(500, ed.data.listLines.Count);
            Assert.Contains(Application.OpenForms.Cast<Form>(), m => m is jallaza.project.jyq.JyqControls.window.FormTips);
        }

        [Fact]
        public void CompletingALineFromItsMenuMarksAndShowsItCompleted()
        {
            MainEditorControl ed = editor("a", "b");
            EditorLineControl line = lineCtr(ed, 1);
            // The menu item is private; PerformClick runs its Click handler as a menu click would.
            ToolStripMenuItem item = (ToolStripMenuItem)typeof(EditorLineControl).GetField("ToolStripMenuItemLineComp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(line);
            item.PerformClick();
            Assert.True(ed.data.listLines[1].isCompleted);
            Assert.Contains("s1", altered());
            // the main form refreshes the line on WM_UPDATE_OP_LIST_TIME
            ed.invalidLine(1);
            Assert.True(textBox(lineCtr(ed, 1)).Font.Strikeout);
            Assert.False(textBox(lineCtr(ed, 0)).Font.Strikeout);
        }

        [Fact]
        public void DeletingAMultiSelectionRemovesTheLinesAndRecordsTheChanges()
        {
            MainEditorControl ed = editor("a", "b", "", "c", "d");
            ed.data.listLines[3].id = "TEMP1";
            ModelData.modelMain.listAlterIds.Add("TEMP1");
            ed.mulSelOrUnsel(1);
            ed.mulSelOrUnsel(3);
            Assert.True(ed.delMulSel());
            Assert.Equal("a,,d", texts(ed));
            // a server line is deleted on the server, a line never uploaded is just dropped, and the
            // line above the deleted ones is uploaded again
            Assert.Equal(new[] { "s1" }, deleted());
            // TEMP1 is no longer among the altered ids, only s0, whose nextId now skips the
            // deleted lines.
            Assert.Equal(new[] { "s0" }, altered());
            // The selection was used up by the first delete, so a second call finds nothing and
            // returns false.
            Assert.False(ed.delMulSel());
        }

        [Fact]
        public void MovingALineKeepsNextIdsAndSpacers()
        {
            MainEditorControl ed = editor("A", "B", "", "C", "D");
            // A leaves index 0 and ends up right after C. s0 (A) is queued because its nextId
            // changed, and so is s3 (C), which now points at A.
            ed.moveLine(0, 3);
            Assert.Equal("B,,C,A,D", texts(ed));
            assertNextIds(ed);
            Assert.Contains("s0", altered());
            Assert.Contains("s3", altered());
            Assert.Empty(deleted());

            // the last line moves up: the spacers before it are no longer needed
            ed = editor("A", "", "B");
            // B moves to the top of A, "", B. The spacer that separated A from B is dropped,
            // giving "B,A".
            ed.moveLine(2, 0);
            Assert.Equal("B,A", texts(ed));
            assertNextIds(ed);
            Assert.Contains("s0", altered());

            // a place past the end once the spacers are gone
            ed = editor("A", "", "", "B");
            // After the two spacers go, index 2 is past the end of A, B, so B stays last. The
            // control at index 1 now shows B, which proves the controls were laid out again.
            ed.moveLine(3, 2);
            Assert.Equal("A,B", texts(ed));
            Assert.Equal("B", lineCtr(ed, 1).Text);
        }

        [Fact]
        public void DeletingALineUpdatesTheLineAboveAndItsSpacers()
        {
            MainEditorControl ed = editor("A", "", "X");
            // Deleting X also removes the spacer above it. s2 goes to the delete queue, and s0 is
            // uploaded again because its nextId becomes "-1".
            ed.delLine(2);
            Assert.Equal("A", texts(ed));
            assertNextIds(ed);
            Assert.Equal(new[] { "s2" }, deleted());
            Assert.Equal(new[] { "s0" }, altered());

            // Backspace on an empty line: the line above loses a spacer
            ed = editor("A", "", "B");
            ed.delEmptyLine(1);
            Assert.Equal("A,B", texts(ed));
            Assert.Contains("s0", altered());
        }

        [Fact]
        public void WheelScrollsByLinesAndGoItemShowsALine()
        {
            MainEditorControl ed = editor(Enumerable.Range(1, 100).Select(m => "line " + m).ToArray());
            ed.goLine(50);
            EditorLineControl top = lineCtr(ed, 50);
            // OnMouseWheel is protected, so it is invoked through Control by reflection. A delta
            // of 120 is one notch toward the top.
            typeof(Control).GetMethod("OnMouseWheel", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(top, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120) });
            // one notch up shows one or two earlier lines, the lines above were never measured
            Assert.InRange(ed.data.dataIndex, 48, 49);

            ed.goItem(ModelData.modelMain.data[0].tag.id, "s90");
            EditorLineControl line = lineCtr(ed, 90);
            Assert.Equal("line 91", line.Text);
            Assert.InRange(line.Bottom, 0, ed.Height);
        }

        [Fact]
        public void GoingToTheEndShowsTheLastLineAtTheTopAndAnEmptyNoteStays()
        {
            // the lines at the end were never measured
            MainEditorControl ed = editor(Enumerable.Range(1, 100).Select(m => "line " + m).ToArray());
            ed.goEnd();
            // The last of 100 lines becomes dataIndex 99 and is drawn at the top of the editor.
            Assert.Equal(99, ed.data.dataIndex);
            Assert.Equal(0, lineCtr(ed, 99).Top);

            ed = editor();
            // With no lines, goEnd leaves dataIndex at 0 instead of going below it.
            ed.goEnd();
            Assert.Equal(0, ed.data.dataIndex);
        }

        [Fact]
        public void LinksShowWhenRecognisedAndLinesNotUploadedAreRed()
        {
            MainEditorControl ed = editor("see http://example.com/a here", "b");
            CTextBox box = textBox(lineCtr(ed, 0));
            ed.hyperlinkDistinguish(true);
            // Index 8 falls inside the URL, which starts at index 4 after "see ".
            box.Select(8, 1);
            Assert.Equal(CTextBox.s_colorLink.ToArgb(), box.SelectionColor.ToArgb());
            Assert.True(box.SelectionFont.Underline);
            ed.hyperlinkDistinguish(false);
            box.Select(8, 1);
            Assert.NotEqual(CTextBox.s_colorLink.ToArgb(), box.SelectionColor.ToArgb());

            // s_AltItemIds is static, so it is cleared right after updateOutdate to keep the id
            // from reaching other tests. Only the line with id s1 turns red.
            CTreadUpLoad.s_AltItemIds.Add("s1");
            ed.updateOutdate();
            CTreadUpLoad.s_AltItemIds.Clear();
            Assert.Equal(Color.Red.ToArgb(), textBox(lineCtr(ed, 1)).ForeColor.ToArgb());
            Assert.NotEqual(Color.Red.ToArgb(), box.ForeColor.ToArgb());
        }

        [Fact]
        public void TimerTextOnANarrowLineIsCutWithoutFailing()
        {
            MainEditorControl ed = editor("a", "b");
            ed.data.listLines[1].strTimer = "2026-12-20 04:28";
            // invalidLine runs after strTimer is set so the control picks up the timer text before
            // painting.
            ed.invalidLine(1);
            EditorLineControl line = lineCtr(ed, 1);
            line.bImportent = true;
            line.strDelay = "10分钟";
            // the tags leave no room for two characters of the time
            line.Width = 100;
            using (Bitmap bmp = new Bitmap(line.Width, line.Height))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // OnPaint is invoked with a bitmap's Graphics; the test passes as long as painting
                // throws nothing.
                typeof(EditorLineControl).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(line, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, line.Width, line.Height)) });
            }
        }

        [Fact]
        public void AnEditOfTheTopLineOutlivesADownloadOfItsOldText()
        {
            MainEditorControl ed = editor("a", "b");
            ed.goLine(0);
            type(lineCtr(ed, 0), "a2");
            // a download puts the server's text back on the line, then the main form shows the data again
            ed.data.listLines[0].text = "a";
            // update() must keep the text the focused control holds: both the data and the control
            // end up at "a2", and s0 is queued for upload.
            ed.update();
            Assert.Equal("a2", ed.data.listLines[0].text);
            Assert.Equal("a2", lineCtr(ed, 0).Text);
            Assert.Contains("s0", altered());
        }

        [Fact]
        public void ReversingKeepsTheEditOfTheFocusedLine()
        {
            MainEditorControl ed = editor("a", "b", "c", "d");
            ed.goLine(2);
            type(lineCtr(ed, 2), "c2");
            // As in the test above, the data is set back to the old text while the focused control
            // still holds "c2".
            ed.data.listLines[2].text = "c";
            ed.orderReverse();
            // the edit went to its own line before the lines were reversed
            Assert.Equal("d,c2,b,a", texts(ed));
        }

        [Fact]
        public void DraggingAllTextOfALineDeletesItOnTheServer()
        {
            MainEditorControl ed = editor("a", "b", "c");
            // shown, the lines write their text into the data as they do in the program
            m_form.Show();
            EditorLineControl source = lineCtr(ed, 1);
            var drag = new EditorLineControl.DragData() { indexMain = 0, indexSub = 1, nPosSelStart = 0, strSel = "b", source = source };
            typeof(EditorLineControl).GetMethod("Ctr_DragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lineCtr(ed, 2),
                new object[] { null, new DragEventArgs(new DataObject(drag), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move) });
            Assert.Equal("", ed.data.listLines[1].text);
            Assert.Contains("s1", deleted());
            Assert.Equal("s2", ed.data.listLines[2].id);
            Assert.StartsWith("TEMP", ed.data.listLines[1].id);
        }

        [Fact]
        public void TextTypedIntoALineOutsideTheEditorIsKept()
        {
            // This line control is built outside any editor and has only its text set by initText.
            EditorLineControl line = new EditorLineControl();
            line.initText("");
            type(line, "x");
            Assert.Equal("x", line.Text);
        }
    }
}
