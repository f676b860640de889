/*
 * Keeps one Monster object behind a tabbed editor and moves data between it and the controls in
 * two directions. updateMonster reads every statistic control into the monster before a save or
 * export, and showMonster writes the monster back into the controls after construction or an open.
 * Powers, auras and text sections skip that pair: their Add, Change and Remove buttons edit the
 * monster's dictionaries directly. Each dictionary key is the same ListViewItem shown in the
 * matching list, so a selected entry finds its record by lookup. Text typed into a power, aura or
 * text section box reaches the monster only when Add or Change is pressed.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Monster_Maker
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Each label is paired with a pattern, so the open and save dialogs offer .mon files first
        /// and all files second.
        /// </summary>
        private const string monsterFilter = "Monster files (*.mon)|*.mon|All files (*.*)|*.*";
        /// <summary>
        /// The one record the form edits; openFile replaces it as a whole, so other code should not
        /// hold on to an earlier instance.
        /// </summary>
        private Monster monster;

        public Form1()
        {
            // Must run before showMonster, which writes into the controls created here.
            InitializeComponent();
            monster = new Monster();
            // Pushes the new Monster's starting values into the controls, so a fresh form shows
            // those values instead of the controls' own defaults.
            showMonster();
        }

        // copies every control into the monster
        private void updateMonster()
        {
            monster.name = nameBox.Text;
            monster.status = statusBox.Text;
            // roleBox is a DropDown and accepts typed text, so the role can be any string and not
            // only one of its items.
            monster.role = roleBox.Text;
            monster.size = sizeBox.Text;
            monster.origin = originBox.Text;
            monster.type = typeBox.Text;
            monster.keywords = keywordsBox.Text;
            monster.senses = sensesBox.Text;
            monster.savingThrows = savingThrowsBox.Text;
            monster.immune = immuneBox.Text;
            monster.resist = resistBox.Text;
            monster.vulnerable = vulnerableBox.Text;
            monster.speed = speedBox.Text;
            monster.skills = skillsBox.Text;
            monster.languages = languagesBox.Text;
            monster.equipment = equipmentBox.Text;
            monster.alignment = alignmentBox.Text;
            monster.regeneration = regenerationBox.Text;
            monster.hpComment = hpCommentBox.Text;

            // NumericUpDown.Value is a decimal kept inside the control's range, so these fields
            // only receive values within the limits set in the layout, e.g. level 1 to 40.
            monster.level = levelNum.Value;
            monster.initiative = initiativeNum.Value;
            monster.hp = hpNum.Value;
            monster.ac = acNum.Value;
            monster.fortitude = fortitudeNum.Value;
            monster.reflex = reflexNum.Value;
            monster.will = willNum.Value;
            monster.actionPoints = actionPointsNum.Value;
            monster.str = strNum.Value;
            monster.dex = dexNum.Value;
            monster.con = conNum.Value;
            monster.Int = intNum.Value;
            monster.wis = wisNum.Value;
            monster.cha = chaNum.Value;
            monster.leader = leaderCheck.Checked;
        }

        // fills the controls from the monster
        private void showMonster()
        {
            nameBox.Text = monster.name;
            statusBox.Text = monster.status;
            roleBox.Text = monster.role;
            sizeBox.Text = monster.size;
            originBox.Text = monster.origin;
            typeBox.Text = monster.type;
            keywordsBox.Text = monster.keywords;
            sensesBox.Text = monster.senses;
            savingThrowsBox.Text = monster.savingThrows;
            immuneBox.Text = monster.immune;
            resistBox.Text = monster.resist;
            vulnerableBox.Text = monster.vulnerable;
            speedBox.Text = monster.speed;
            skillsBox.Text = monster.skills;
            languagesBox.Text = monster.languages;
            equipmentBox.Text = monster.equipment;
            alignmentBox.Text = monster.alignment;
            regenerationBox.Text = monster.regeneration;
            hpCommentBox.Text = monster.hpComment;

            // Setting Value outside Minimum..Maximum throws ArgumentOutOfRangeException, so a
            // loaded monster must keep each number in its control's range, e.g. initiative between
            // -99 and 99.
            levelNum.Value = monster.level;
            initiativeNum.Value = monster.initiative;
            hpNum.Value = monster.hp;
            acNum.Value = monster.ac;
            fortitudeNum.Value = monster.fortitude;
            reflexNum.Value = monster.reflex;
            willNum.Value = monster.will;
            actionPointsNum.Value = monster.actionPoints;
            strNum.Value = monster.str;
            dexNum.Value = monster.dex;
            conNum.Value = monster.con;
            intNum.Value = monster.Int;
            wisNum.Value = monster.wis;
            chaNum.Value = monster.cha;
            leaderCheck.Checked = monster.leader;

            // The lists receive the dictionaries' key objects themselves, and the selection
            // handlers rely on that to look a selected entry up.
            showKeys(powerList, monster.powers.Keys);
            showKeys(auraList, monster.auras.Keys);
            showKeys(textSecList, monster.textSecs.Keys);
        }

        private void showKeys(ListView list, IEnumerable keys)
        {
            // Clearing first stops entries of the previous monster from staying beside the new
            // ones when showMonster runs again after an open.
            list.Items.Clear();
            // The foreach casts each key to ListViewItem, so a dictionary keyed by another type
            // would fail here with InvalidCastException.
            foreach (ListViewItem key in keys)
                list.Items.Add(key);
        }

        internal void openFile(string filename)
        {
            // The field is replaced only if loadMonster returns; if it throws, for example with
            // SerializationException, the exception passes to the caller and the form keeps the
            // old monster.
            monster = Monster.loadMonster(filename);
            showMonster();
        }

        internal void saveFile(string filename)
        {
            // Statistics live only in the controls until this copies them, so skipping it would
            // save the values from the last open or start.
            updateMonster();
            Monster.saveMonster(filename, monster);
        }

        internal void exportFile(string filename)
        {
            // Refreshes the monster the same way as saveFile, so the HTML matches what is on
            // screen.
            updateMonster();
            monster.exportHTML(filename);
            // Resolves to the directory the HTML went to, so exporting to dir/ogre.html gives
            // dir/4e.css.
            string css = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(filename)), "4e.css");
            // The style sheet is copied from the program's directory only when it is missing, so
            // an existing 4e.css is kept; File.Copy without overwrite would throw if it were
            // there.
            if (!File.Exists(css))
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "4e.css"), css);
        }

        // shows the dialog; null when it is cancelled
        private static string askFileName(FileDialog dialog, string filter)
        {
            dialog.Filter = filter;
            return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A cancelled dialog yields null, so nothing is opened and the current monster stays.
            string filename = askFileName(new OpenFileDialog(), monsterFilter);
            if (filename != null)
                openFile(filename);
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string filename = askFileName(new SaveFileDialog(), monsterFilter);
            if (filename != null)
                saveFile(filename);
        }

        private void exportHTMLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string filename = askFileName(new SaveFileDialog(), "HTML files (*.html)|*.html");
            if (filename != null)
                exportFile(filename);
        }

        private void addItem(ListView list, IDictionary items, ListViewItem key, object value)
        {
            // The dictionary is filled first, so if Add throws, as dictionaries do for a key
            // already present, the list does not show an entry without a record.
            items.Add(key, value);
            list.Items.Add(key);
        }

        private void removeSelected(ListView list, IDictionary items)
        {
            // With nothing selected, Remove does nothing.
            if (list.SelectedItems.Count == 0)
                return;
            // The key is taken before either removal, because once it leaves the list it is no
            // longer in SelectedItems.
            ListViewItem key = list.SelectedItems[0];
            items.Remove(key);
            list.Items.Remove(key);
        }

        // the update makes Mono's ListView lay out the longer text again
        private void renameSelected(ListView list, string text)
        {
            // Callers must ensure a selection exists, because SelectedItems[0] throws on an empty
            // collection; both Change handlers check first.
            list.BeginUpdate();
            list.SelectedItems[0].Text = text;
            list.EndUpdate();
        }

        private Power readPower(Power pow)
        {
            // Writes into the power it is given and returns it, so Add can pass a new Power and
            // Change can pass the stored one.
            pow.name = powerNameBox.Text;
            pow.icon = powerIconBox.Text;
            pow.action = powerActionBox.Text;
            pow.recharge = powerRechargeBox.Text;
            pow.keywords = powerKeywordsBox.Text;
            pow.text = powerTextBox.Text;
            return pow;
        }

        private void powerList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The event also fires while the selection moves and nothing is selected; returning
            // then leaves the boxes showing the last power.
            if (powerList.SelectedItems.Count == 0)
                return;
            // The selected item is itself the dictionary key.
            Power pow = monster.powers[powerList.SelectedItems[0]];
            powerNameBox.Text = pow.name;
            powerIconBox.Text = pow.icon;
            powerActionBox.Text = pow.action;
            powerRechargeBox.Text = pow.recharge;
            powerKeywordsBox.Text = pow.keywords;
            powerTextBox.Text = pow.text;
        }

        private void addPowerButton_Click(object sender, EventArgs e)
        {
            // The boxes are not cleared after Add, so the next power starts with the same text; a
            // recharge typed for one power carries into the next unless it is edited.
            Power pow = readPower(new Power());
            addItem(powerList, monster.powers, pow.makeKey(), pow);
        }

        private void changePowerButton_Click(object sender, EventArgs e)
        {
            // The stored power is edited in place and only the list text changes; the key object
            // stays the same, so later lookups still find it.
            if (powerList.SelectedItems.Count > 0)
                renameSelected(powerList, readPower(monster.powers[powerList.SelectedItems[0]]).name);
        }

        private void removePowerButton_Click(object sender, EventArgs e)
        {
            removeSelected(powerList, monster.powers);
        }

        private Aura readAura(Aura aur)
        {
            aur.name = auraNameBox.Text;
            aur.keywords = auraKeywordsBox.Text;
            aur.range = auraRangeNum.Value;
            aur.text = auraTextBox.Text;
            return aur;
        }

        private void auraList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (auraList.SelectedItems.Count == 0)
                return;
            Aura aur = monster.auras[auraList.SelectedItems[0]];
            auraNameBox.Text = aur.name;
            auraKeywordsBox.Text = aur.keywords;
            // Throws if a stored range lies outside auraRangeNum's 0 to 99.
            auraRangeNum.Value = aur.range;
            auraTextBox.Text = aur.text;
        }

        private void addAuraButton_Click(object sender, EventArgs e)
        {
            Aura aur = readAura(new Aura());
            addItem(auraList, monster.auras, aur.makeKey(), aur);
        }

        private void changeAuraButton_Click(object sender, EventArgs e)
        {
            if (auraList.SelectedItems.Count > 0)
                renameSelected(auraList, readAura(monster.auras[auraList.SelectedItems[0]]).name);
        }

        private void removeAuraButton_Click(object sender, EventArgs e)
        {
            removeSelected(auraList, monster.auras);
        }

        private void textSecList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (textSecList.SelectedItems.Count == 0)
                return;
            TextSection sec = monster.textSecs[textSecList.SelectedItems[0]];
            textSecTitleBox.Text = sec.title;
            textSecBodyBox.Text = sec.body;
        }

        private void addTextSecButton_Click(object sender, EventArgs e)
        {
            // Built through the constructor rather than a read helper, then stored under its own
            // key like powers and auras.
            TextSection sec = new TextSection(textSecTitleBox.Text, textSecBodyBox.Text);
            addItem(textSecList, monster.textSecs, sec.makeKey(), sec);
        }

        private void changeTextSecButton_Click(object sender, EventArgs e)
        {
            if (textSecList.SelectedItems.Count == 0)
                return;
            // Updates the stored section in place; its key item keeps its identity, and only its
            // text follows the new title.
            TextSection sec = monster.textSecs[textSecList.SelectedItems[0]];
            sec.title = textSecTitleBox.Text;
            sec.body = textSecBodyBox.Text;
            renameSelected(textSecList, sec.title);
        }

        private void removeTextSecButton_Click(object sender, EventArgs e)
        {
            removeSelected(textSecList, monster.textSecs);
        }
    }
}
