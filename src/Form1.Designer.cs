using System;
using System.Drawing;
using System.Windows.Forms;

namespace Monster_Maker
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        internal TextBox nameBox, sizeBox, originBox, typeBox, keywordsBox, sensesBox, savingThrowsBox,
            immuneBox, resistBox, vulnerableBox, speedBox, skillsBox, languagesBox, equipmentBox,
            alignmentBox, regenerationBox, hpCommentBox;
        internal ComboBox statusBox, roleBox;
        internal NumericUpDown levelNum, initiativeNum, hpNum, acNum, fortitudeNum, reflexNum, willNum,
            actionPointsNum, strNum, dexNum, conNum, intNum, wisNum, chaNum;
        internal CheckBox leaderCheck;

        internal ListView powerList, auraList, textSecList;
        internal TextBox powerNameBox, powerActionBox, powerRechargeBox, powerKeywordsBox, powerTextBox;
        internal ComboBox powerIconBox;
        internal TextBox auraNameBox, auraKeywordsBox, auraTextBox;
        internal NumericUpDown auraRangeNum;
        internal TextBox textSecTitleBox, textSecBodyBox;
        internal Button addPowerButton, changePowerButton, removePowerButton;
        internal Button addAuraButton, changeAuraButton, removeAuraButton;
        internal Button addTextSecButton, changeTextSecButton, removeTextSecButton;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            MenuStrip menuStrip1 = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("&Open...", null, openToolStripMenuItem_Click);
            fileMenu.DropDownItems.Add("&Save...", null, saveToolStripMenuItem_Click);
            fileMenu.DropDownItems.Add("&Export HTML...", null, exportHTMLToolStripMenuItem_Click);
            menuStrip1.Items.Add(fileMenu);

            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            TabPage stats = new TabPage("Statistics");
            TabPage powers = new TabPage("Powers");
            TabPage auras = new TabPage("Auras");
            TabPage texts = new TabPage("Text sections");
            tabs.TabPages.AddRange(new TabPage[] { stats, powers, auras, texts });

            nameBox = place(stats, "Name", new TextBox(), 0, 0);
            levelNum = place(stats, "Level", number(1, 40), 0, 1);
            statusBox = place(stats, "Status", choice(ComboBoxStyle.DropDownList, "", "Elite", "Solo"), 0, 2);
            roleBox = place(stats, "Role", choice(ComboBoxStyle.DropDown, "Artillery", "Brute", "Controller",
                "Lurker", "Minion", "Skirmisher", "Soldier"), 0, 3);
            leaderCheck = place(stats, "Leader", new CheckBox(), 0, 4);
            sizeBox = place(stats, "Size", new TextBox(), 0, 5);
            originBox = place(stats, "Origin", new TextBox(), 0, 6);
            typeBox = place(stats, "Type", new TextBox(), 0, 7);
            keywordsBox = place(stats, "Keywords", new TextBox(), 0, 8);
            alignmentBox = place(stats, "Alignment", new TextBox(), 0, 9);
            languagesBox = place(stats, "Languages", new TextBox(), 0, 10);
            skillsBox = place(stats, "Skills", new TextBox(), 0, 11);
            equipmentBox = place(stats, "Equipment", new TextBox(), 0, 12);

            initiativeNum = place(stats, "Initiative", number(-99, 99), 1, 0);
            sensesBox = place(stats, "Senses", new TextBox(), 1, 1);
            hpNum = place(stats, "HP", number(0, 99999), 1, 2);
            hpCommentBox = place(stats, "HP comment", new TextBox(), 1, 3);
            regenerationBox = place(stats, "Regeneration", new TextBox(), 1, 4);
            acNum = place(stats, "AC", number(0, 999), 1, 5);
            fortitudeNum = place(stats, "Fortitude", number(0, 999), 1, 6);
            reflexNum = place(stats, "Reflex", number(0, 999), 1, 7);
            willNum = place(stats, "Will", number(0, 999), 1, 8);
            savingThrowsBox = place(stats, "Saving throws", new TextBox(), 1, 9);
            speedBox = place(stats, "Speed", new TextBox(), 1, 10);
            actionPointsNum = place(stats, "Action points", number(0, 99), 1, 11);

            immuneBox = place(stats, "Immune", new TextBox(), 2, 0);
            resistBox = place(stats, "Resist", new TextBox(), 2, 1);
            vulnerableBox = place(stats, "Vulnerable", new TextBox(), 2, 2);
            strNum = place(stats, "Str", number(0, 999), 2, 4);
            dexNum = place(stats, "Dex", number(0, 999), 2, 5);
            conNum = place(stats, "Con", number(0, 999), 2, 6);
            intNum = place(stats, "Int", number(0, 999), 2, 7);
            wisNum = place(stats, "Wis", number(0, 999), 2, 8);
            chaNum = place(stats, "Cha", number(0, 999), 2, 9);

            powerList = list(powers, powerList_SelectedIndexChanged);
            powerNameBox = place(powers, "Name", new TextBox(), 1, 0);
            powerIconBox = place(powers, "Icon", choice(ComboBoxStyle.DropDownList, "Basic Melee", "Basic Ranged",
                "Melee", "Ranged", "Close", "Area", "None"), 1, 1);
            powerActionBox = place(powers, "Action", new TextBox(), 1, 2);
            powerRechargeBox = place(powers, "Recharge", new TextBox(), 1, 3);
            powerKeywordsBox = place(powers, "Keywords", new TextBox(), 1, 4);
            powerTextBox = place(powers, "Text", multiLine(), 1, 5);
            addPowerButton = button(powers, "Add", 0, addPowerButton_Click);
            changePowerButton = button(powers, "Change", 1, changePowerButton_Click);
            removePowerButton = button(powers, "Remove", 2, removePowerButton_Click);

            auraList = list(auras, auraList_SelectedIndexChanged);
            auraNameBox = place(auras, "Name", new TextBox(), 1, 0);
            auraKeywordsBox = place(auras, "Keywords", new TextBox(), 1, 1);
            auraRangeNum = place(auras, "Range", number(0, 99), 1, 2);
            auraTextBox = place(auras, "Text", multiLine(), 1, 3);
            addAuraButton = button(auras, "Add", 0, addAuraButton_Click);
            changeAuraButton = button(auras, "Change", 1, changeAuraButton_Click);
            removeAuraButton = button(auras, "Remove", 2, removeAuraButton_Click);

            textSecList = list(texts, textSecList_SelectedIndexChanged);
            textSecTitleBox = place(texts, "Title", new TextBox(), 1, 0);
            textSecBodyBox = place(texts, "Body", multiLine(), 1, 1);
            addTextSecButton = button(texts, "Add", 0, addTextSecButton_Click);
            changeTextSecButton = button(texts, "Change", 1, changeTextSecButton_Click);
            removeTextSecButton = button(texts, "Remove", 2, removeTextSecButton_Click);

            this.ClientSize = new Size(880, 440);
            this.Controls.Add(tabs);
            this.Controls.Add(menuStrip1);
            this.MainMenuStrip = menuStrip1;
            this.Text = "Monster Maker";
        }

        /// <summary>
        /// Places a field's label and its control in a column and row of the page.
        /// </summary>
        private T place<T>(Control page, string text, T control, int column, int row) where T : Control
        {
            Label label = new Label();
            label.Text = text;
            label.Location = new Point(10 + column * 290, 13 + row * 27);
            label.Width = 95;
            control.Location = new Point(105 + column * 290, 10 + row * 27);
            TextBox box = control as TextBox;
            control.Width = box != null && box.Multiline ? 450 : 170;
            page.Controls.Add(label);
            page.Controls.Add(control);
            return control;
        }

        private NumericUpDown number(decimal minimum, decimal maximum)
        {
            NumericUpDown num = new NumericUpDown();
            num.Minimum = minimum;
            num.Maximum = maximum;
            return num;
        }

        private ComboBox choice(ComboBoxStyle style, params string[] items)
        {
            ComboBox box = new ComboBox();
            box.DropDownStyle = style;
            box.Items.AddRange(items);
            return box;
        }

        private TextBox multiLine()
        {
            TextBox box = new TextBox();
            box.Multiline = true;
            box.ScrollBars = ScrollBars.Vertical;
            box.Height = 200;
            return box;
        }

        private ListView list(Control page, EventHandler selected)
        {
            ListView view = new ListView();
            view.View = View.List;
            view.MultiSelect = false;
            view.HideSelection = false;
            view.Location = new Point(10, 10);
            view.Size = new Size(250, 370);
            view.SelectedIndexChanged += selected;
            page.Controls.Add(view);
            return view;
        }

        private Button button(Control page, string text, int index, EventHandler click)
        {
            Button btn = new Button();
            btn.Text = text;
            btn.Location = new Point(395 + index * 90, 355);
            btn.Click += click;
            page.Controls.Add(btn);
            return btn;
        }
    }
}
