/*
 * These tests start a main form through ReminderFixture with two lines in the first category, then
 * add a second category holding a spacer and "Apple pie". The search panel and the lock screen are
 * opened through the tool bar's private click handlers, which ReminderFixture.call invokes. find
 * walks the whole control tree, so rows and labels nested in panels are found. Each test gets its
 * own fixture and form, disposed after it.
 */
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    /// <summary>
    /// The search panel and the lock screen, opened from the tool bar of a started window.
    /// </summary>
    public class PanelsTests : IDisposable
    {
        ReminderFixture m_fx = new ReminderFixture();
        MainForm m_form;

        public PanelsTests()
        {
            m_form = m_fx.start(new DataLine() { id = "a1", text = "buy green apples" }, new DataLine() { id = "a2", text = "call Bob" });
            ModelTagAndData home = new ModelTagAndData() { tag = new ModelTag() { id = "C2", text = "家" } };
            home.data.listLines.AddRange(new[] { new DataLine() { id = "h1", text = "" }, new DataLine() { id = "h2", text = "Apple pie" } });
            // The second category is added after start and before Show, so it exists when the form
            // is first shown and searched.
            ModelData.modelMain.data.Add(home);
            m_form.Show();
        }

        public void Dispose()
        {
            m_fx.Dispose();
        }

        static List<T> find<T>(Control parent) where T : Control
        {
            // The search is depth first: each control comes before its own children, in Controls
            // order.
            return parent.Controls.Cast<Control>().SelectMany(m => (m is T ? new List<T> { (T)m } : new List<T>()).Concat(find<T>(m))).ToList();
        }

        [Fact]
        public void SearchListsMatchingLinesOfEveryCategoryAndJumpsToTheOneClicked()
        {
            ReminderFixture.call(m_form.toolsCtr, "buttonSearch_Click", null, EventArgs.Empty);
            FormSearch search = FormFactory.s_FormSearch;
            // Single fails unless exactly one label with the no-results text exists.
            Label tip = find<Label>(search).Single(m => m.Text == "没有找到相关内容");

            search.search("zzz");
            Assert.Empty(find<CLineSearch>(search));
            Assert.True(tip.Visible);
            // An empty query clears the rows and hides the no-results label, unlike a query that
            // finds nothing.
            search.search("");
            Assert.Empty(find<CLineSearch>(search));
            Assert.False(tip.Visible);

            search.search("apple");
            List<CLineSearch> rows = find<CLineSearch>(search);
            // "apple" matches "buy green apples" and "Apple pie" regardless of case. Rows follow
            // category order, and the spacer h1 gives no row.
            Assert.Equal(new[] { "C1:a1", "C2:h2" }, rows.Select(m => m.classId + ":" + m.lineId));
            Assert.False(tip.Visible);

            // Clicking the second row selects the second category, loads its data into the editor,
            // and focuses index 1, where h2 sits. It also hides the search panel.
            ReminderFixture.call(rows[1], "OnClick", EventArgs.Empty);
            Assert.True(ModelData.modelMain.data[1].tag.select);
            Assert.Same(ModelData.modelMain.data[1].data, m_form.mainEditor.data);
            Assert.Equal(1, m_form.mainEditor.data.dataForcusIndex);
            Assert.False(search.Visible);
        }

        [Fact]
        public void TheSearchFieldFollowsTheWidthOfTheWindow()
        {
            ReminderFixture.call(m_form.toolsCtr, "buttonSearch_Click", null, EventArgs.Empty);
            CInput input = find<CInput>(FormFactory.s_FormSearch).Single();
            m_form.Width += 100;
            // After the window widens, the text box is the input's width minus its height.
            Assert.Equal(input.Width - input.Height, input.textBox.Width);
        }

        [Fact]
        public void LockButtonLocksWithThePasswordRefusesAWrongOneAndUnlocksWithTheRightOne()
        {
            // 没有锁屏密码：打开账户（未登录时是登录面板）
            ModelData.userConf.cRetUserInfo.lockScreenPassword = "";
            // With no password, no lock form is made, and the login panel becomes the panel on
            // show.
            ReminderFixture.call(m_form.toolsCtr, "buttonLock_Click", null, EventArgs.Empty);
            Assert.Null(FormFactory.s_FormLock);
            Assert.Same(FormFactory.s_FormLogin, FormFactory.s_curShow);

            ModelData.userConf.cRetUserInfo.lockScreenPassword = "1234";
            ReminderFixture.call(m_form.toolsCtr, "buttonLock_Click", null, EventArgs.Empty);
            FormLock formLock = FormFactory.s_FormLock;
            Assert.True(formLock.Visible);
            Assert.False(m_form.canClick());
            // The lock form must cover both the tag list's container and the centre panel, and the
            // main form refuses clicks while it shows.
            Assert.True(formLock.Bounds.Contains(m_form.tagsControl.Parent.Bounds));
            Assert.True(formLock.Bounds.Contains(m_form.panelCenter.Bounds));

            // A wrong password returns false and leaves the lock in place.
            Assert.False(formLock.unlock("0000"));
            Assert.True(formLock.Visible);
            Assert.False(m_form.canClick());

            Assert.True(formLock.unlock("1234"));
            Assert.False(formLock.Visible);
            Assert.True(m_form.canClick());
        }
    }
}
