/*
 * Checks the tag column for dragging, moving, deleting, renaming, adding with a colour palette,
 * scaling and the shared name length. makeTags builds the tabs and models by hand, so the column's
 * tabs, its data list and ModelData.modelMain.data hold the same tags in the same order. order()
 * asserts that all three still agree before it returns the names. inMainForm instead fills a
 * column in a main form through setData, as at start-up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    public class TagsTests : System.IDisposable
    {
        TestApp m_app = new TestApp();

        public void Dispose()
        {
            m_app.Dispose();
        }

        // 分类栏和模型（分类名 names）；保存在单独的用户目录
        static TagsControl makeTags(params string[] names)
        {
            ModelData.appConf = new CAppConf() { userKey = "tests-tags" };
            ModelData.modelMain = new ModelMain();
            TagsControl tags = new TagsControl();
            tags.data = new List<ModelTag>();
            foreach (string name in names)
            {
                ModelTag tag = new ModelTag() { text = name };
                // The same ModelTag object goes into the model and into the column's data, so a
                // rename or recolour through the column shows in the model.
                ModelData.modelMain.data.Add(new ModelTagAndData() { tag = tag });
                tags.data.Add(tag);
                TagControl ctr = new TagControl();
                ctr.setText(name);
                // Each tab is set to its minimum size before resizeComponents lays the column out.
                ctr.Size = ctr.MinimumSize;
                tags.listTags.Add(ctr);
                tags.Controls.Add(ctr);
            }
            tags.resizeComponents();
            return tags;
        }

        static void select(TagsControl tags, int index)
        {
            tags.listTags[index].IsSelect = true;
            // Selection is held twice, on the tab control and on the model tag, and both are set
            // to match.
            tags.data[index].select = true;
        }

        static string order(TagsControl tags)
        {
            string strTags = string.Join(",", tags.listTags.Select(m => m.Text));
            // Each test that reads the order through this method also checks that the three lists
            // stayed in step.
            Assert.Equal(strTags, string.Join(",", tags.data.Select(m => m.text)));
            Assert.Equal(strTags, string.Join(",", ModelData.modelMain.data.Select(m => m.tag.text)));
            return strTags;
        }

        // 拖动：按住第一个分类拖到第三、四个分类之间，放开后它排在第三位，并记录为要上传
        class DragTag : TagControl
        {
            /// <summary>
            /// The subclass exists only to reach the protected mouse handlers. It presses, moves 10
            /// pixels, moves to yTo and releases there.
            /// </summary>
            public void drag(int yFrom, int yTo)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 5, yFrom, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, 5, yFrom + 10, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, 5, yTo, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 5, yTo, 0));
            }
        }

        [Fact]
        public void DraggingATabMovesItInTheColumnAndTheModel()
        {
            TagsControl tags = makeTags("b", "c", "d", "e");
            DragTag tag = new DragTag();
            tag.setText("a");
            tag.Size = tag.MinimumSize;
            tags.listTags.Insert(0, tag);
            tags.Controls.Add(tag);
            tags.data.Insert(0, new ModelTag() { text = "a" });
            ModelData.modelMain.data.Insert(0, new ModelTagAndData() { tag = tags.data[0] });
            tags.resizeComponents();

            // yTo is relative to the dragged tab, which sits first, and lands 5 pixels into the
            // fourth tab, d.
            int yTo = tags.listTags[3].Top - tag.Top + 5;
            // 按下鼠标时分类栏要取消编辑区的多选
            MainForm form = new MainForm();
            form.mainEditor.data = new DataMainEditor();
            // The mouse-down handler reaches the editor through the form registered here, so both
            // a form and an editor model are needed.
            new FormFactory(form);
            tag.drag(5, yTo);

            Assert.Equal("b,c,a,d,e", order(tags));
            // After the drop, no drag slot remains (-1) and the tag order is marked for upload.
            Assert.Equal(-1, tags.m_dragOnIndex);
            Assert.True(ModelData.modelMain.bTagAlter);
        }

        [Fact]
        public void MoveToIndexCountsSlotsBeforeTheTabIsTakenOut()
        {
            // Slots count the gaps among a..e before the tab is removed. Moving b to slot 4
            // (before e) gives a,c,d,b,e. Moving c to slot 3 (right after itself) leaves the order
            // unchanged.
            var cases = new[] {
                new { from = 1, slot = 4, expect = "a,c,d,b,e" },
                new { from = 3, slot = 0, expect = "d,a,b,c,e" },
                new { from = 0, slot = 5, expect = "b,c,d,e,a" },
                new { from = 2, slot = 3, expect = "a,b,c,d,e" },
            };
            foreach (var c in cases)
            {
                TagsControl tags = makeTags("a", "b", "c", "d", "e");
                tags.moveToIndex(tags.listTags[c.from], c.slot);
                Assert.Equal(c.expect, order(tags));
            }
            TagsControl tagsDrag = makeTags("a", "b", "c");
            tagsDrag.m_dragOnIndex = 0;
            // Without a slot, moveToIndex takes m_dragOnIndex, so slot 0 puts c first.
            tagsDrag.moveToIndex(tagsDrag.listTags[2]);
            Assert.Equal("c,a,b", order(tagsDrag));
        }

        [Fact]
        public void DeletingTheSelectedTabMovesTheSelectionAndRecordsTheDelete()
        {
            // 中间的：选中下面一个；最后一个：选中上面一个；没选中的：选中不变
            var cases = new[] {
                new { sel = 1, del = 1, expectSel = "c", left = "a,c" },
                new { sel = 2, del = 2, expectSel = "b", left = "a,b" },
                new { sel = 0, del = 2, expectSel = "a", left = "a,b" },
            };
            foreach (var c in cases)
            {
                TagsControl tags = makeTags("a", "b", "c");
                select(tags, c.sel);
                // The id is read before the delete. It may still be in the pending delete list or
                // already folded into cIdsUpdate.
                string id = tags.data[c.del].id;
                // tsDelCallBack deletes m_curTag, the tab the menu acted on, which need not be the
                // selected one.
                tags.m_curTag = tags.listTags[c.del];
                tags.tsDelCallBack();

                Assert.Equal(c.left, order(tags));
                Assert.Equal(new[] { c.expectSel }, tags.listTags.Where(m => m.IsSelect).Select(m => m.Text));
                Assert.Equal(new[] { c.expectSel }, ModelData.modelMain.data.Where(m => m.tag.select).Select(m => m.tag.text));
                Assert.Contains(id, ModelData.modelMain.listDelClassifyIds.Concat(ModelData.modelMain.cIdsUpdate.listDelClassifyIds));
                Assert.True(ModelData.modelMain.bTagAlter);
            }
        }

        static TextBox edit(TagControl tag, string text)
        {
            tag.setEdit();
            // setEdit puts exactly one TextBox into the tab, and the test types into it directly.
            TextBox box = tag.Controls.OfType<TextBox>().Single();
            box.Text = text;
            return box;
        }

        static void pressEnter(TextBox box)
        {
            // OnKeyDown is protected, so it is invoked through reflection to deliver Enter as a
            // key press would.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
        }

        [Fact]
        public void EnterKeepsTheNewNameAndAnEmptyNameKeepsTheOldOne()
        {
            TagsControl tags = makeTags("a", "b");
            TextBox box = edit(tags.listTags[1], " work ");
            pressEnter(box);
            Assert.False(tags.listTags[1].isEditing());
            Assert.Equal("a,work", order(tags));
            Assert.True(ModelData.modelMain.bTagAlter);
            // The name " work " is stored trimmed. After Enter the tab leaves edit mode and
            // returns to its minimum height.
            Assert.Equal(tags.listTags[1].MinimumSize.Height, tags.listTags[1].Height);

            // An empty name is refused, and the tab keeps "work".
            pressEnter(edit(tags.listTags[1], ""));
            Assert.Equal("a,work", order(tags));
        }

        static void click(Control ctr)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(ctr, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        // 主窗体里的分类栏，跟程序启动时一样
        static TagsControl inMainForm(MainForm form, params string[] names)
        {
            TagsControl tags = makeTags(names);
            ModelData.setting = new CSetting();
            new FormFactory(form);
            form.tagsControl = new TagsControl();
            form.Controls.Add(form.tagsControl);
            // makeTags here supplies only the model. The column used is a new TagsControl filled
            // by setData from ModelData.getTags() with the first tab selected.
            form.tagsControl.setData(ModelData.getTags());
            form.tagsControl.setSel(0);
            return form.tagsControl;
        }

        [Fact]
        public void TheAddButtonAppendsASelectedTabInEditModeAndTheColourPaletteRecoloursIt()
        {
            MainForm form = new MainForm();
            TagsControl tags = inMainForm(form, "a", "b");
            // button_add is private and is read through reflection. The click appends a tab named
            // getTempText(25), selects it in the column, the data and the model, clears the old
            // selection and opens it for editing.
            click((Control)typeof(TagsControl).GetField("button_add", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tags));

            Assert.Equal("a,b," + ModelTag.getTempText(25), order(tags));
            TagControl tag = tags.listTags[2];
            Assert.True(tag.IsSelect && tags.data[2].select && ModelData.modelMain.data[2].tag.select);
            Assert.False(tags.listTags[0].IsSelect);
            Assert.True(tag.isEditing());

            // The add also opens the palette bound to the new tab, and its last swatch colours
            // both the tab and the model tag's bgColor.
            FormTagColors colors = FormFactory.s_FormTagColors;
            Assert.Same(tag, colors.m_tag);
            CRButtonSolidColor swatch = colors.Controls.OfType<CRButtonSolidColor>().Last();
            click(swatch);
            Assert.Equal(swatch.getBackColor(), tag.getBackColor());
            Assert.Equal(swatch.getBackColor(), ModelData.modelMain.data[2].tag.bgColor);

            // The rename box is looked up on the form, not on the tab. Enter ends editing and
            // unbinds the palette.
            pressEnter(form.Controls.OfType<TextBox>().Single());
            Assert.False(tag.isEditing());
            Assert.Null(colors.m_tag);
            Assert.True(ModelData.modelMain.bTagAlter);
        }

        [Fact]
        public void AScaledColumnKeepsItsScaledWidthWhenItsTabsAreSet()
        {
            FieldInfo scale = typeof(CWidgetScale).GetField("s_scale", BindingFlags.NonPublic | BindingFlags.Static);
            object scaleOld = scale.GetValue(null);
            // s_scale is private and static, and it is restored in finally so that other tests see
            // the old value.
            scale.SetValue(null, 1.5);
            try
            {
                // 同程序启动：分类栏按屏幕缩放后再放入分类
                MainForm form = new MainForm();
                TagsControl tags = inMainForm(form, "a", "b");
                tags.scaleWidget();
                tags.setData(ModelData.getTags());
                // Setting the tabs after scaling keeps the scaled width as both Width and
                // MinimumSize.Width and sizes the tabs to it.
                Assert.Equal(63, tags.Width);
                Assert.Equal(63, tags.MinimumSize.Width);
                Assert.Equal(tags.listTags[0].Width, tags.Width);
            }
            finally
            {
                scale.SetValue(null, scaleOld);
            }
        }

        [Fact]
        public void AllNamesShareTwentyFiveCharacters()
        {
            TagsControl tags = makeTags("12345", "1234567890", "abc");
            // The names hold 5 + 10 + 3 = 18 characters, leaving 7 of 25.
            Assert.Equal(7, tags.listTags[0].getCharactorleft(tags));
            // 改名时最多再加剩下的字数
            Assert.Equal(3 + 7, edit(tags.listTags[2], "abc").MaxLength);

            tags = makeTags("1234567890", "1234567890", "12345");
            // 10 + 10 + 5 = 25 leaves 0, so the third tab may keep only its own 5 characters.
            Assert.Equal(0, tags.listTags[0].getCharactorleft(tags));
            Assert.Equal(5, edit(tags.listTags[2], "12345").MaxLength);
        }
    }
}
