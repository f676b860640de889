/*
 * Drives Form1 the way a user would and checks what survives a save and open, what an export
 * writes, and how Monster reads a file that lacks newer fields. Helpers reach the Statistics
 * controls through the form's TabControl and turn their values into strings for comparison. They
 * switch to the page holding a button or list before clicking or selecting in it. The round-trip
 * tests save to a temporary file and open it in a second form, so any value lost in Monster's
 * serialization shows up as a mismatch.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Xunit;

namespace Monster_Maker
{
    public class Form1Tests
    {
        /// <summary>
        /// Shown so that clicks and selections take effect: PerformClick does nothing on a control
        /// that can't be selected, and controls on a hidden form can't be.
        /// </summary>
        private static Form1 shown()
        {
            Form1 form = new Form1();
            form.Show();
            return form;
        }

        // the controls of the Statistics page, in order
        private static Control.ControlCollection statistics(Form1 form)
        {
            // Statistics is the first tab, so its controls come back in the order place added
            // them, each label followed by its field.
            foreach (Control control in form.Controls)
                if (control is TabControl)
                    return ((TabControl)control).TabPages[0].Controls;
            return null;
        }

        private static List<string> values(Form1 form)
        {
            List<string> values = new List<string>();
            // Labels fall into the last branch and add their captions, which are identical on both
            // forms, so they don't affect the comparison.
            foreach (Control control in statistics(form))
            {
                if (control is NumericUpDown)
                    values.Add(((NumericUpDown)control).Value.ToString());
                else if (control is CheckBox)
                    values.Add(((CheckBox)control).Checked.ToString());
                else
                    values.Add(control.Text);
            }
            return values;
        }

        // a user goes to the control's page
        private static void showPage(Control control)
        {
            // Controls on an unselected tab are not visible; selecting their page makes them
            // clickable.
            TabPage page = (TabPage)control.Parent;
            ((TabControl)page.Parent).SelectedTab = page;
        }

        private static void click(Button button)
        {
            showPage(button);
            button.PerformClick();
        }

        private static void select(ListView list, int index)
        {
            showPage(list);
            // Selecting raises SelectedIndexChanged, which fills the boxes from the stored record.
            list.Items[index].Selected = true;
        }

        private static List<string> items(ListView list)
        {
            List<string> texts = new List<string>();
            foreach (ListViewItem item in list.Items)
                texts.Add(item.Text);
            return texts;
        }

        [Fact]
        public void SavedStatisticsOpenInANewForm()
        {
            Form1 form = new Form1();
            int i = 0;
            // i also counts labels, so each field gets a distinct value: the Name label is 1 and
            // nameBox gets "text 2", the Level label is 3 and levelNum gets its Minimum 1 plus 4,
            // which is 5.
            foreach (Control control in statistics(form))
            {
                i++;
                if (control is NumericUpDown)
                    ((NumericUpDown)control).Value = ((NumericUpDown)control).Minimum + i;
                else if (control is TextBox)
                    control.Text = "text " + i;
                else if (control is CheckBox)
                    ((CheckBox)control).Checked = true;
            }
            // The combo boxes match none of the branches above, so they are set here; "Wrecker" is
            // not one of the role items but is accepted as typed text.
            form.statusBox.Text = "Solo";
            form.roleBox.Text = "Wrecker";
            string file = Path.GetTempFileName();
            form.saveFile(file);

            Form1 opened = new Form1();
            opened.openFile(file);
            Assert.Equal(values(form), values(opened));
            // Checks that the status actually came back, not only that both forms agree.
            Assert.Contains("Solo", values(opened));

            // a file that holds any other type is refused before that type is made
            using (Stream stream = File.Create(file))
                new BinaryFormatter().Serialize(stream, new System.Version(1, 2));
            Assert.Throws<SerializationException>(() => opened.openFile(file));
        }

        [Fact]
        public void FileFromBeforeNewerFieldsOpensWithThemEmpty()
        {
            // A new Monster gives the full set of entries; the copy leaves out three names to
            // imitate a file written before those fields existed.
            SerializationInfo full = new SerializationInfo(typeof(Monster), new FormatterConverter());
            new Monster().GetObjectData(full, new StreamingContext());
            SerializationInfo old = new SerializationInfo(typeof(Monster), new FormatterConverter());
            foreach (SerializationEntry entry in full)
                if (entry.Name != "regeneration" && entry.Name != "hpComment" && entry.Name != "textSecs")
                    old.AddValue(entry.Name, entry.Value, entry.ObjectType);

            // Calls the deserialization constructor directly, so no file is needed.
            Monster monster = new Monster(old, new StreamingContext());
            Assert.Equal("", monster.regeneration);
            Assert.Equal("", monster.hpComment);
            Assert.Empty(monster.textSecs);
        }

        [Fact]
        public void ExportWritesTheStatBlockWithItsStyleSheet()
        {
            Form1 form = new Form1();
            form.nameBox.Text = "Ogre";
            form.levelNum.Value = 2;
            form.statusBox.Text = "Elite";
            form.roleBox.Text = "Brute";
            form.hpNum.Value = 45;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // The directory is new and empty, so a 4e.css found afterwards must have been copied
            // from the program's directory.
            form.exportFile(Path.Combine(dir, "ogre.html"));

            string html = File.ReadAllText(Path.Combine(dir, "ogre.html"));
            Assert.Contains("<span class=name>Ogre</span>", html);
            Assert.Contains("Level 2 Elite Brute</span>", html);
            Assert.Contains("XP 250", html);
            // 22 is half of 45 rounded down.
            Assert.Contains("<b>HP</b> 45; <b>Bloodied</b> 22</span>", html);
            Assert.True(File.Exists(Path.Combine(dir, "4e.css")));
        }

        [Fact]
        public void PowersAurasAndTextSectionsComeBackAfterOpen()
        {
            Form1 form = shown();
            form.powerNameBox.Text = "Claw";
            form.powerIconBox.Text = "Area";
            form.powerRechargeBox.Text = "Recharge 5+";
            click(form.addPowerButton);
            form.powerNameBox.Text = "Bite";
            form.powerIconBox.Text = "Basic Melee";
            // The boxes keep their text after Add, so Bite is also stored with "Recharge 5+".
            click(form.addPowerButton);
            // Selecting Bite loads its fields into the boxes, so Change keeps its icon and alters
            // only the name and action.
            select(form.powerList, 1);
            form.powerNameBox.Text = "Savage Bite";
            form.powerActionBox.Text = "Standard";
            click(form.changePowerButton);

            form.auraNameBox.Text = "Stench";
            form.auraRangeNum.Value = 2;
            click(form.addAuraButton);

            form.textSecTitleBox.Text = "Lore";
            click(form.addTextSecButton);
            form.textSecTitleBox.Text = "Tactics";
            form.textSecBodyBox.Text = "It charges.";
            click(form.addTextSecButton);
            // Lore is at index 0, so removing it leaves only Tactics.
            select(form.textSecList, 0);
            click(form.removeTextSecButton);

            string file = Path.GetTempFileName();
            form.saveFile(file);
            Form1 opened = shown();
            opened.openFile(file);

            Assert.Equal(new[] { "Claw", "Savage Bite" }, items(opened.powerList));
            select(opened.powerList, 1);
            Assert.Equal("Basic Melee", opened.powerIconBox.Text);
            Assert.Equal("Standard", opened.powerActionBox.Text);
            Assert.Equal(new[] { "Stench" }, items(opened.auraList));
            select(opened.auraList, 0);
            Assert.Equal(2, opened.auraRangeNum.Value);
            Assert.Equal(new[] { "Tactics" }, items(opened.textSecList));
            select(opened.textSecList, 0);
            Assert.Equal("It charges.", opened.textSecBodyBox.Text);
        }
    }
}
