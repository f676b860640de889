/*
 * Holds a creature's statistics, saves and loads them as binary files, and writes them out as an
 * HTML stat block. Monster keeps text and number fields plus three dictionaries of Power, Aura and
 * TextSection entries keyed by ListViewItem. Its custom serialization writes each field under a
 * fixed name and reads the later-added ones with fallbacks, so files without those entries still
 * open. loadMonster runs BinaryFormatter through MonsterBinder, which refuses any type outside a
 * fixed list. exportHTML builds the table row by row, computing XP, the bloodied value and ability
 * modifiers, and reorders and lowercases power data on the monster itself before listing powers.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;


namespace Monster_Maker
{
    /// <summary>
    /// Implements ISerializable, so the formatter calls GetObjectData to save and the
    /// (SerializationInfo, StreamingContext) constructor to load; the Serializable attribute is
    /// still required for BinaryFormatter to accept the type.
    /// </summary>
    [Serializable()]
    class Monster : ISerializable
    {
        public string name;
        /// <summary>
        /// exportHTML puts a non-empty value after the level, and compares it with "Elite" and
        /// "Solo" to scale XP.
        /// </summary>
        public string status;
        /// <summary>
        /// A value of "Minion" quarters XP and replaces the bloodied text in exportHTML, and it
        /// takes priority over status.
        /// </summary>
        public string role;
        public string size;
        public string origin;
        public string type;
        public string keywords;
        public string senses;
        public string savingThrows;
        public string immune;
        public string resist;
        public string vulnerable;
        public string speed;
        public string skills;
        public string languages;
        public string equipment;
        public string alignment;
        /// <summary>
        /// Read inside a try by the loading constructor, so files without this entry load with an
        /// empty string; exportHTML leaves the row out when it is empty.
        /// </summary>
        [OptionalField(VersionAdded=2)]
        public string regeneration;
       /// <summary>
       /// Same fallback as regeneration; when non-empty it is appended after the HP and bloodied
       /// text.
       /// </summary>
       [OptionalField(VersionAdded=2)]
        public string hpComment;

        /// <summary>
        /// exportHTML truncates this to an int and uses it as an index into xpTable, so only 0 to
        /// 40 export; mod also adds half of it, floored, to every ability modifier.
        /// </summary>
        public decimal level;
        public decimal initiative;
        /// <summary>
        /// Bloodied is derived from this on export as floor(hp / 2).
        /// </summary>
        public decimal hp;
        public decimal ac;
        public decimal fortitude;
        public decimal reflex;
        public decimal will;
        /// <summary>
        /// A value of 0 leaves the Action Points row out of the export.
        /// </summary>
        public decimal actionPoints;
        public decimal str;
        public decimal dex;
        public decimal con;
        /// <summary>
        /// Capitalised, and saved under the key "Int"; the key must stay as it is for existing
        /// files to load.
        /// </summary>
        public decimal Int;
        public decimal wis;
        public decimal cha;
        /// <summary>
        /// Keyed by the ListViewItem for each power; sortPowers rebuilds this dictionary during
        /// export and can replace it with another instance, so a reference taken before export may
        /// go stale.
        /// </summary>
        public Dictionary<ListViewItem, Power> powers;
        public Dictionary<ListViewItem, Aura> auras;
        /// <summary>
        /// Adds " (Leader)" after the role in the exported header.
        /// </summary>
        public bool leader;

        /// <summary>
        /// Saved and loaded, but exportHTML does not write it; files without this entry load with
        /// an empty dictionary.
        /// </summary>
        [OptionalField(VersionAdded = 3)]
        public Dictionary<ListViewItem, TextSection> textSecs;

        /// <summary>
        /// Every string starts empty rather than null, because exportHTML compares them with "" and
        /// concatenates them. Numbers start at 1 except initiative, so a new monster exports as
        /// level 1 with 100 XP.
        /// </summary>
        public Monster()
        {
            name = "";
            status = "";
            role = "";
            size = "";
            origin = "";
            type = "";
            keywords = "";
            senses = "";
            immune = "";
            resist = "";
            vulnerable = "";
            speed = "";
            skills = "";
            languages = "";
            equipment = "";
            alignment = "";

            level = 1;
            initiative = 0;
            hp = 1;
            ac = 1;
            fortitude = 1;
            reflex = 1;
            will = 1;
            savingThrows = "";
            regeneration = "";
            hpComment = "";
            actionPoints = 1;
            str = 1;
            dex = 1;
            con = 1;
            Int = 1;
            wis = 1;
            cha = 1;
            powers = new Dictionary<ListViewItem, Power>();
            auras = new Dictionary<ListViewItem, Aura>();
            leader = false;
            textSecs = new Dictionary<ListViewItem, TextSection>();
        }

        /// <summary>
        /// The formatter calls this on load; each key must match the one GetObjectData writes.
        /// Entries read outside a try throw if they are absent, so every file must hold them.
        /// </summary>
        public Monster(SerializationInfo info, StreamingContext ctxt)
        {
            name = (string)info.GetValue("name", typeof(string));
            status = (string)info.GetValue("status", typeof(string));
            role = (string)info.GetValue("role", typeof(string));
            size = (string)info.GetValue("size", typeof(string));
            origin = (string)info.GetValue("origin", typeof(string));
            type = (string)info.GetValue("type", typeof(string));
            keywords = (string)info.GetValue("keywords", typeof(string));
            senses = (string)info.GetValue("senses", typeof(string));
            immune = (string)info.GetValue("immune", typeof(string));
            resist = (string)info.GetValue("resist", typeof(string));
            vulnerable = (string)info.GetValue("vulnerable", typeof(string));
            speed = (string)info.GetValue("speed", typeof(string));
            skills = (string)info.GetValue("skills", typeof(string));
            equipment = (string)info.GetValue("equipment", typeof(string));
            languages = (string)info.GetValue("languages", typeof(string));
            alignment = (string)info.GetValue("alignment", typeof(string));
            level = (decimal)info.GetValue("level", typeof(decimal));
            initiative = (decimal)info.GetValue("initiative", typeof(decimal));
            hp = (decimal)info.GetValue("hp", typeof(decimal));
            ac = (decimal)info.GetValue("ac", typeof(decimal));
            fortitude = (decimal)info.GetValue("fortitude", typeof(decimal));
            reflex = (decimal)info.GetValue("reflex", typeof(decimal));
            will = (decimal)info.GetValue("will", typeof(decimal));
            savingThrows = (string)info.GetValue("savingThrows", typeof(string));
            actionPoints = (decimal)info.GetValue("actionPoints", typeof(decimal));
            str = (decimal)info.GetValue("str", typeof(decimal));
            dex = (decimal)info.GetValue("dex", typeof(decimal));
            con = (decimal)info.GetValue("con", typeof(decimal));
            Int = (decimal)info.GetValue("Int", typeof(decimal));
            wis = (decimal)info.GetValue("wis", typeof(decimal));
            cha = (decimal)info.GetValue("cha", typeof(decimal));

            // Each dictionary comes back whole, with its ListViewItem keys and values deserialized
            // alongside it.
            powers = (Dictionary<ListViewItem, Power>)info.GetValue("powers", 
                                                                    typeof(Dictionary<ListViewItem, Power>));
            auras = (Dictionary<ListViewItem, Aura>)info.GetValue("auras",
                                                                    typeof(Dictionary<ListViewItem, Aura>));
            leader = (bool)info.GetValue("leader", typeof(bool));
            // The three reads below fall back to empty values because GetValue throws when a name
            // is missing, which happens for files written before these entries existed.
            try
            {    
                regeneration = (string)info.GetValue("regeneration", typeof(string));
            }
            catch(Exception)
            {
                regeneration = "";
            }

   
            try
            {
                hpComment = (string)info.GetValue("hpComment", typeof(string));
            }
            catch (Exception)
            {
                hpComment = "";
            }
            try
            {
                textSecs = (Dictionary<ListViewItem, TextSection>)info.GetValue("textSecs",
                                                                    
                                                                    typeof(Dictionary<ListViewItem, TextSection>));
            }
            catch(Exception)
            {
                textSecs = new Dictionary<ListViewItem, TextSection>();
            }

        }

        /// <summary>
        /// Writes every field under the name the loading constructor reads. Renaming a key here
        /// stops existing files from loading, or from restoring that value for the later-added
        /// fields.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("name", name);
            info.AddValue("status", status);
            info.AddValue("role", role);
            info.AddValue("size", size);
            info.AddValue("origin", origin);
            info.AddValue("type", type);
            info.AddValue("keywords", keywords);
            info.AddValue("senses", senses);
            info.AddValue("immune", immune);
            info.AddValue("resist", resist);
            info.AddValue("vulnerable", vulnerable);
            info.AddValue("speed", speed);
            info.AddValue("skills", skills);
            info.AddValue("equipment", equipment);
            info.AddValue("languages", languages);
            info.AddValue("alignment", alignment);
            info.AddValue("level", level);
            info.AddValue("initiative", initiative);
            info.AddValue("hp", hp);
            info.AddValue("ac", ac);
            info.AddValue("fortitude", fortitude);
            info.AddValue("reflex", reflex);
            info.AddValue("will", will);
            info.AddValue("savingThrows", savingThrows);
            info.AddValue("actionPoints", actionPoints);
            info.AddValue("str", str);
            info.AddValue("dex", dex);
            info.AddValue("con", con);
            info.AddValue("Int", Int);
            info.AddValue("wis", wis);
            info.AddValue("cha", cha);

            info.AddValue("powers", powers);
            info.AddValue("auras", auras);
            info.AddValue("leader", leader);
            info.AddValue("regeneration", regeneration);
            info.AddValue("hpComment", hpComment);
            info.AddValue("textSecs", textSecs);
        }

        /// <summary>
        /// FileMode.Create creates the file or overwrites it. The finally block closes the stream
        /// even if Serialize throws, which can leave a partly written file behind.
        /// </summary>
        public static void saveMonster(string filename, Monster monster)
        {

            Stream stream = File.Open(filename, FileMode.Create);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                bin.Serialize(stream, monster);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// File.Open with FileMode.Open throws if the file is missing. The stream is closed whether
        /// or not deserializing succeeds, and the result is cast to Monster.
        /// </summary>
        public static Monster loadMonster(string filename)
        {
            Monster mon;
            Stream stream = File.Open(filename, FileMode.Open);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Set before Deserialize so that each type named in the stream goes through
            // MonsterBinder.BindToType, which throws for anything outside its list.
            bin.Binder = new MonsterBinder();

            try
            {
                mon = (Monster)bin.Deserialize(stream);
            }
            finally
            {
                stream.Close();
            }
            return mon;
        }


        /// <summary>
        /// Writes an HTML table that links 4e.css by relative path, and puts field text into the
        /// markup as it is. Rows come in this order: header, initiative and senses, auras, HP, then
        /// regeneration, defenses, damage modifiers, saving throws, speed, action points, powers,
        /// alignment and languages, skills, abilities and equipment.
        /// </summary>
        public void exportHTML(string filename)
        {
            TextWriter tw = new StreamWriter(filename);
            tw.WriteLine("<link rel=stylesheet href='4e.css' type='text/css'>");
            tw.WriteLine("<table cellpadding=0 cellspacing=0 class=monster>");
            tw.WriteLine("<thead>");
            tw.WriteLine("<tr>");
            tw.WriteLine("<td>");
            tw.WriteLine("<table cellpadding=0 cellspacing=0 >");
            tw.WriteLine("<tr>");
            tw.WriteLine("<td><span class=name>" + name + "</span></td>");
            // For example level 3, status "Elite", role "Soldier" and leader give "Level 3 Elite
            // Soldier (Leader)"; an empty status gives "Level 3 Soldier".
            string roleHTML = "Level " + level;
            if (status != "")
            {
                roleHTML = roleHTML + " " + status;
            }
            roleHTML = roleHTML + " " + role;

            if (leader)
                roleHTML += " (Leader)";

            // Parenthesised only when present, so the type line never shows empty "()".
            string keywordsHTML = "";
            if (keywords != "")
                keywordsHTML = " (" + keywords + ")";

            tw.WriteLine("<td><span class=role>" + roleHTML + "</span></td>");
            tw.WriteLine("</tr>");
            tw.WriteLine("</table>");
            tw.WriteLine("<table cellpadding=0 cellspacing=0>");
            tw.WriteLine("<tr>");

            tw.WriteLine("<td><span class=type>" + size + " " + origin + " " + type + keywordsHTML + "</span></td>");

            // Base XP by level, indexed directly by level, so level 0 gives 0. A level above 40 or
            // below 0 throws IndexOutOfRangeException.
            int[] xpTable = new int[] { 0, 100, 125, 150, 175, 200, 250, 300, 350, 400, 500, 600, 700, 800, 1000, 1200,
	    1400, 1600, 2000, 2400, 2800, 3200, 4150, 5100, 6050, 7000, 9000, 11000, 13000, 15000, 19000,
	    23000, 27000, 31000, 39000, 47000, 55000, 63000, 79000, 95000, 111000 };
            // decimal.ToInt32 truncates toward zero, so 3.7 indexes level 3.
            int lev = decimal.ToInt32(level);
            int xp = xpTable[lev];

            // Minion is checked first, so a minion marked Elite still gets a quarter. At level 5
            // this gives 200 / 4 = 50; an Elite gets 400 and a Solo 1,000. Integer division turns
            // a level 1 minion into 25.
            if (role == "Minion")
                xp /= 4;
            else if (status == "Elite")
                xp *= 2;
            else if (status == "Solo")
                xp *= 5;



            // A negative value prints its own minus sign, so only zero and positive values get
            // "+", for example "+0", "+7" and "-2".
            string initiativeSign = "+";

            if (initiative < 0)
                initiativeSign = "";

            // N0 adds the current culture's group separators and no decimals; 1000 becomes "1,000"
            // where commas group digits.
            tw.WriteLine("<td><span class=exp>XP " + xp.ToString("N0") + "</span></td>");
            tw.WriteLine("</tr>");
            tw.WriteLine("</table>");
            tw.WriteLine("</td>");
            tw.WriteLine("</tr>");
            tw.WriteLine("</thead>");

            // main statistics
            tw.WriteLine("<tr class=mainstats>");
            tw.WriteLine("<td>");
            tw.WriteLine("<table cellpadding=0 cellspacing=0 >");

            tw.WriteLine("<tr>");
            tw.WriteLine("<td width=150><span class=initiative><b>Initiative</b> " +
                initiativeSign + initiative + "</span></td>");
            tw.WriteLine("<td><span class=senses><b>Senses</b> " + senses + "</span></td>");
            tw.WriteLine("</tr>");
            tw.WriteLine("</table>");
            tw.WriteLine("</td>");
            tw.WriteLine("</tr>");

            // auras
            foreach (ListViewItem key in auras.Keys)
            {
                // Each aura gets its own row, for example name "Frost" with keywords "Cold" and
                // range 2 gives "Frost (Cold) aura 2; " followed by its text.
                Aura aur = auras[key];
                string aurKeywords = "";
                if (aur.keywords != "")
                    aurKeywords = " (" + aur.keywords + ")";

                tw.WriteLine("<tr class=mainstats>");
                tw.WriteLine("<td><span class=aura><b>" + aur.name + aurKeywords +
                    "</b> aura " + aur.range.ToString() + "; " + aur.text + "</span></td>");
                tw.WriteLine("</tr>");
            }


            // N0 drops any fraction, so an hp of 45.5 shows as 46 under the usual rounding.
            string hpHTML = "<b>HP</b> " + hp.ToString("N0") + ";";

            if (role == "Minion")
            {
                // Minions show this fixed sentence instead of a bloodied value.
                hpHTML = hpHTML + " a missed attack never damages a minion.";
            }
            else
            {
                // Floors half the HP, then casts: 45 gives 22 and 1 gives 0.
                int bloodied = (int)Math.Floor(hp / 2);
                hpHTML = hpHTML + " <b>Bloodied</b> " + bloodied.ToString("N0");
            }

            if (hpComment != "")
            {

                hpHTML += "; " + hpComment;
            }

            tw.WriteLine("<tr class=mainstats>");
            tw.WriteLine("<td><span class=hp>" + hpHTML + "</span></td>");
            tw.WriteLine("</tr>");

            if (regeneration != "")
            {
                tw.WriteLine("<tr class=mainstats>");
                tw.WriteLine("<td><span class=regeneration><b>Regeneration</b> " + regeneration + "</span></td>");
                tw.WriteLine("</tr>");
            }

            tw.WriteLine("<tr class=mainstats>");
            tw.WriteLine("<td><span class=defenses><b>AC</b> " + ac + "; <b>Fortitude</b> " + fortitude + ", " +
                "<b>Reflex</b> " + reflex + ", <b>Will</b> " + will + "</span></td>");
            tw.WriteLine("</tr>");

            // The guard ensures at least one segment ends in "; ", so the trim below always has
            // two characters to remove.
            if (immune != "" || resist != "" || vulnerable != "")
            {
                string damageMods = "";

                if (immune != "")
                    damageMods = damageMods + "<b>Immune</b> " + immune + "; ";

                if (resist != "")
                    damageMods = damageMods + "<b>Resist</b> " + resist + "; ";

                if (vulnerable != "")
                    damageMods = damageMods + "<b>Vulnerable</b> " + vulnerable + "; ";

                // Drops the trailing "; ", for example "<b>Immune</b> fire; <b>Resist</b> 5 cold;
                // " becomes "<b>Immune</b> fire; <b>Resist</b> 5 cold".
                damageMods = damageMods.Substring(0, damageMods.Length - 2);
                tw.WriteLine("<tr class=mainstats>");
                tw.WriteLine("<td><span class=damagetypemodifiers>" + damageMods + "</span></td>");
                tw.WriteLine("</tr>");
            }

            if (savingThrows != "")
            {
                tw.WriteLine("<tr class=mainstats>");
                tw.WriteLine("<td><span class=savingthrows><b>Saving Throws</b> " + savingThrows + "</span></td>");
                tw.WriteLine("</tr>");
            }

            tw.WriteLine("<tr class=mainstats>");
            tw.WriteLine("<td><span class=speed><b>Speed</b> " + speed + "</span></td>");
            tw.WriteLine("</tr>");

            // Any non-zero value, negative included, gets the row.
            if (actionPoints != 0)
            {
                tw.WriteLine("<tr class=mainstats>");
                tw.WriteLine("<td><span class=actionpoints><b>Action Points</b> " + actionPoints.ToString() + "</span></td>");
                tw.WriteLine("</tr>");
            }

            // Reorders the monster's own powers dictionary before the loop, so export changes the
            // monster as well as the output.
            sortPowers();
            foreach (ListViewItem key in powers.Keys)
            {

                Power pow = powers[key];
                string powerhead = "";
                // Each known icon adds one letter in the icon font before the name. Any other
                // icon, such as "None" or an empty string, adds no symbol.
                if (pow.icon == "Basic Melee")
                {
                    powerhead = powerhead + "<font face='D&D 4e icons'>M</font> ";
                }
                else if (pow.icon == "Basic Ranged")
                {
                    powerhead = powerhead + "<font face='D&D 4e icons'>R</font> ";
                }
                else if (pow.icon == "Melee")
                {
                    powerhead = powerhead + "<font face='D&D 4e icons'>m</font> ";
                }
                else if (pow.icon == "Ranged")
                {
                    powerhead = powerhead + "<font face='D&D 4e icons'>r</font> ";
                }
                else if (pow.icon == "Close")
                {
                    powerhead = powerhead + "<font face='D&D 4e icons'>c</font> ";
                }
                else if (pow.icon == "Area")
                {
                    powerhead = powerhead + "<font face='D&D 4e icons'>a</font> ";
                }

                powerhead = powerhead + "<b>" + pow.name + "</b>";


                string actRec = "";
                // "None" and an empty action both leave the action out of the parentheses.
                if (pow.action != "None" && pow.action != "")
                {
                    actRec = actRec + pow.action + "; ";

                }


                // Writes the lowercased recharge back into the Power, so exporting changes the
                // stored value. The "none" check below relies on this lowercase value; a null
                // recharge throws here.
                pow.recharge = pow.recharge.ToLower();
                string rechargehtml = pow.recharge;
                // Each "N+" becomes the die faces N through 6 in the icon font, so "recharge 5+"
                // turns into "recharge " followed by faces 5 and 6. No replacement outputs a "+",
                // so a later one cannot match an earlier result.
                rechargehtml = rechargehtml.Replace("6+", "<font face='D&D 4e icons'>6</font>");
                rechargehtml = rechargehtml.Replace("5+", "<font face='D&D 4e icons'>56</font>");
                rechargehtml = rechargehtml.Replace("4+", "<font face='D&D 4e icons'>456</font>");
                rechargehtml = rechargehtml.Replace("3+", "<font face='D&D 4e icons'>3456</font>");
                rechargehtml = rechargehtml.Replace("2+", "<font face='D&D 4e icons'>23456</font>");
                if (rechargehtml != "" && rechargehtml != "none")
                {
                    actRec = actRec + rechargehtml + "; ";
                }

                // Drops the final "; ", so action "Standard" with recharge "encounter" gives
                // "(Standard; encounter)". When both parts are absent, no parentheses are written.
                if (actRec.Length > 0)
                {
                    actRec = actRec.Substring(0, actRec.Length - 2);
                    powerhead = powerhead + " (" + actRec + ")";
                }

                if (pow.keywords != "")
                {
                    // The keywords follow the name after the diamond character entity.
                    powerhead = powerhead + " &#x2666; <b>" + pow.keywords + "</b>";
                }

                tw.WriteLine("<tr class=powerhead>");
                tw.WriteLine("<td><span class=powerheadspan>" + powerhead + "</span></td>");
                tw.WriteLine("</tr>");


                tw.WriteLine("<tr class=powerbody>");
                tw.WriteLine("<td><span class=powerbodyspan>" + pow.text + "</span></td>");
                tw.WriteLine("</tr>");




            }


            // second stats
            tw.WriteLine("<tr class=secondstats>");
            tw.WriteLine("<td>");
            tw.WriteLine("<table cellpadding=0 cellspacing=0 >");

            tw.WriteLine("<tr>");
            tw.WriteLine("<td><span class=alignment><b>Alignment</b> " + alignment + "</span></td>");
            tw.WriteLine("<td><span class=languages><b>Languages</b> " + languages + "</span></td>");
            tw.WriteLine("</tr>");
            tw.WriteLine("</table>");
            tw.WriteLine("</td>");
            tw.WriteLine("</tr>");

            // Skills is the only row in this lower section that is left out when its field is
            // empty.
            if (skills != "")
            {
                tw.WriteLine("<tr class=secondstats>");
                tw.WriteLine("<td><span class=skills><b>Skills</b> " + skills + "</span></td>");
                tw.WriteLine("</tr>");
            }

            tw.WriteLine("<tr class=secondstats>");
            tw.WriteLine("<td>");
            tw.WriteLine("<table cellpadding=0 cellspacing=0 >");

            tw.WriteLine("<tr>");
            // Each cell shows the score and its level-adjusted modifier from mod, for example "Str
            // 16 (+5)" at level 5.
            tw.WriteLine("<td><span class=str><b>Str</b> " + str.ToString() + " (" + mod(str) + ")</span></td>");
            tw.WriteLine("<td><span class=dex><b>Dex</b> " + dex.ToString() + " (" + mod(dex) + ")</span></td>");
            tw.WriteLine("<td><span class=wis><b>Wis</b> " + wis.ToString() + " (" + mod(wis) + ")</span></td>");
            tw.WriteLine("</tr>");
            tw.WriteLine("<tr>");
            tw.WriteLine("<td><span class=con><b>Con</b> " + con.ToString() + " (" + mod(con) + ")</span></td>");
            tw.WriteLine("<td><span class=int><b>Int</b> " + Int.ToString() + " (" + mod(Int) + ")</span></td>");
            tw.WriteLine("<td><span class=cha><b>Cha</b> " + cha.ToString() + " (" + mod(cha) + ")</span></td>");
            tw.WriteLine("</tr>");
            tw.WriteLine("</table>");
            tw.WriteLine("</td>");
            tw.WriteLine("</tr>");

            if (equipment != "")
            {
                tw.WriteLine("<tr class=equipment>");
                tw.WriteLine("<td><span class=equipmentspan><b>Equipment</b> " + equipment + "</span></td>");
                tw.WriteLine("</tr>");
            }

            tw.WriteLine("</table>");
            // Closing flushes the StreamWriter; the file can be incomplete until this runs.
            tw.Close();
        }

        /// <summary>
        /// Returns floor(n / 2) - 5 + floor(level / 2) as signed text. For example, score 16 at
        /// level 5 gives 8 - 5 + 2 = "+5", and score 8 at level 1 gives 4 - 5 + 0 = "-1".
        /// </summary>
        private string mod(decimal n)
        {
            int plusLevel = (int)Math.Floor(level / 2);
            string mod = (Math.Floor(n / 2) - 5 + plusLevel).ToString();
            // Parsing only tests the sign, so zero becomes "+0". A result outside the short range
            // makes Parse throw OverflowException.
            if (short.Parse(mod) >= 0)
                mod = "+" + mod;

            return mod;
        }

        /// <summary>
        /// Regroups powers by icon in the order of sym so the export lists basic attacks first. It
        /// rebuilds the existing dictionary, so the result depends on the order entries are added.
        /// </summary>
        private void sortPowers()
        {
            // An icon not in this list, or a null icon, matches no group.
            string[] sym = {"Basic Melee","Basic Ranged","Melee",
                              "Ranged","Close","Area","None",""};

            Dictionary<ListViewItem, Power> unsortedPow =
                new Dictionary<ListViewItem, Power>();

            // Copies every entry first, because powers is cleared and refilled from the copy.
            foreach (ListViewItem key in this.powers.Keys)
            {
                unsortedPow.Add(key, powers[key]);
            }
            powers.Clear();

            // Each pass adds the powers whose icon equals sym[i], so all "Basic Melee" powers come
            // before all "Basic Ranged" ones, and so on.
            for (int i = 0; i < sym.Length; i++)
            {
                foreach (ListViewItem key in unsortedPow.Keys)
                {
                    Power pow = unsortedPow[key];
                    if (pow.icon == sym[i])
                    {
                        this.powers.Remove(key);
                        this.powers.Add(key, pow);
                    }
                }
            }

            // When some icon matched no group, that power was not re-added, so the counts differ
            // and the unsorted copy replaces the dictionary and no power is lost.
            if (powers.Count != unsortedPow.Count)
                powers = unsortedPow;


        }
    }

    // lets loadMonster make only the types that a saved monster holds
    class MonsterBinder : SerializationBinder
    {
        /// <summary>
        /// Besides the four saved classes, this lists the dictionary, key-value pair and default
        /// comparer types that the three dictionaries serialize as, plus ListViewItem and the
        /// drawing types listed so their values can be rebuilt.
        /// </summary>
        private static Type[] allowed = { typeof(Monster), typeof(Power), typeof(Aura), typeof(TextSection),
            typeof(Dictionary<ListViewItem, Power>), typeof(Dictionary<ListViewItem, Aura>),
            typeof(Dictionary<ListViewItem, TextSection>), typeof(KeyValuePair<ListViewItem, Power>),
            typeof(KeyValuePair<ListViewItem, Aura>), typeof(KeyValuePair<ListViewItem, TextSection>),
            EqualityComparer<ListViewItem>.Default.GetType(), typeof(ListViewItem),
            typeof(System.Drawing.Color), typeof(System.Drawing.Font),
            typeof(System.Drawing.FontStyle), typeof(System.Drawing.GraphicsUnit) };

        /// <summary>
        /// Rebuilds the assembly-qualified name from the two parts. A name that does not resolve
        /// gives null, which is not in the list, so that case throws as well. Returning the type
        /// lets the formatter create it.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (Array.IndexOf(allowed, type) < 0)
                throw new SerializationException("A monster file cannot hold " + typeName);
            return type;
        }
    }

    /// <summary>
    /// Saved under six keys that the loading constructor reads without fallbacks, so every Power in
    /// a file must have all six.
    /// </summary>
    [Serializable()]
    class Power : ISerializable
    {
        public string name;
        /// <summary>
        /// Matched exactly against the names in sortPowers and exportHTML, which pick the symbol
        /// and the sort group from it.
        /// </summary>
        public string icon;
        public string action;
        public string recharge;
        public string keywords;
        public string text;

        /// <summary>
        /// Leaves every string null. exportHTML compares these fields and calls ToLower on
        /// recharge, so a caller must set them before export.
        /// </summary>
        public Power()
        {
        }

        public Power(SerializationInfo info, StreamingContext ctxt)
        {
            name = (string)info.GetValue("name", typeof(string));
            icon = (string)info.GetValue("icon", typeof(string));
            action = (string)info.GetValue("action", typeof(string));
            recharge = (string)info.GetValue("recharge", typeof(string));
            keywords = (string)info.GetValue("keywords", typeof(string));
            text = (string)info.GetValue("text", typeof(string));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("name", name);
            info.AddValue("icon", icon);
            info.AddValue("action", action);
            info.AddValue("recharge", recharge);
            info.AddValue("keywords", keywords);
            info.AddValue("text", text);
        }

        /// <summary>
        /// Returns a new ListViewItem with the name as its text on each call.
        /// </summary>
        public ListViewItem makeKey()
        {
            ListViewItem lvi = new ListViewItem(this.name);
            return lvi;
        }

    }


    /// <summary>
    /// Same serialization pattern as Power, with range stored as a decimal.
    /// </summary>
    [Serializable()]
    class Aura : ISerializable
    {
        public string name;
        public string keywords;
        public string text;
        /// <summary>
        /// Printed right after the word "aura" in the export.
        /// </summary>
        public decimal range;

        public Aura()
        {
        }

        public Aura(SerializationInfo info, StreamingContext ctxt)
        {
            name = (string)info.GetValue("name", typeof(string));
            keywords = (string)info.GetValue("keywords", typeof(string));
            text = (string)info.GetValue("text", typeof(string));
            range = (decimal)info.GetValue("range", typeof(decimal));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("name", name);
            info.AddValue("keywords", keywords);
            info.AddValue("text", text);
            info.AddValue("range", range);
        }

        public ListViewItem makeKey()
        {
            ListViewItem lvi = new ListViewItem(this.name);
            return lvi;
        }
    }

    /// <summary>
    /// Has no ISerializable, so BinaryFormatter stores its three fields by their names using its
    /// default field-by-field serialization.
    /// </summary>
    [Serializable()]
    class TextSection
    {
        public string title;
        public string body;
        public bool statblock;

        public TextSection()
        {
            title = "";
            body = "";
            statblock = false;
        }

        public TextSection(string inTitle, string inBody)
        {
            title = inTitle;
            body = inBody;
            statblock = false;
        }

        /// <summary>
        /// With true, builds an entry titled "Stat block" and sets statblock; with false, the
        /// result matches the parameterless constructor.
        /// </summary>
        public TextSection(bool isStatBlock)
        {
            if (isStatBlock)
            {
                title = "Stat block";
                body = "";
                statblock = true;
            }
            else
            {
                title = "";
                body = "";
                statblock = false;
            }

        }

        /// <summary>
        /// Returns a new ListViewItem with the title as its text on each call.
        /// </summary>
        public ListViewItem makeKey()
        {
            ListViewItem lvi = new ListViewItem(this.title);
            return lvi;
        }
    }
    
}
