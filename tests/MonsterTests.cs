/*
 * Tests Monster.exportHTML by building monsters in code, exporting each to a temporary file and
 * searching the HTML for expected fragments. The cases cover experience by role and status, the
 * bloodied value, ability modifiers, rows shown only when their field is set, power order, and the
 * head line of a power.
 */
using System.IO;
using Xunit;

namespace Monster_Maker
{
    public class MonsterTests
    {
        private static string export(Monster monster)
        {
            string file = Path.GetTempFileName();
            monster.exportHTML(file);
            return File.ReadAllText(file);
        }

        /// <summary>
        /// Sets keywords to "" instead of leaving it unset, and stores the power under its own key
        /// as the form does.
        /// </summary>
        private static Power addPower(Monster monster, string name, string icon, string action, string recharge)
        {
            Power pow = new Power();
            pow.name = name;
            pow.icon = icon;
            pow.action = action;
            pow.recharge = recharge;
            pow.keywords = "";
            monster.powers.Add(pow.makeKey(), pow);
            return pow;
        }

        [Theory]
        [InlineData("Soldier", "", "XP 125")]
        [InlineData("Minion", "", "XP 31")]
        [InlineData("Soldier", "Elite", "XP 250")]
        [InlineData("Soldier", "Solo", "XP 625")]
        public void XpFollowsLevelRoleAndStatus(string role, string status, string xp)
        {
            Monster monster = new Monster();
            monster.level = 2;
            monster.role = role;
            monster.status = status;
            Assert.Contains("<span class=exp>" + xp + "</span>", export(monster));
        }

        [Fact]
        public void MinionHasNoBloodiedValue()
        {
            Monster monster = new Monster();
            monster.hp = 45;
            // The default role is not Minion, so 45 hit points show Bloodied 22; as a Minion the
            // bloodied value is replaced by a sentence.
            Assert.Contains("<b>HP</b> 45; <b>Bloodied</b> 22</span>", export(monster));
            monster.role = "Minion";
            monster.hp = 1;
            Assert.Contains("<b>HP</b> 1; a missed attack never damages a minion.</span>", export(monster));
        }

        [Fact]
        public void AbilityModifiersAddHalfTheLevel()
        {
            Monster monster = new Monster();
            monster.level = 5;
            monster.str = 18;
            monster.dex = 8;
            monster.con = 3;
            monster.Int = 6;
            string html = export(monster);
            // The expected values match floor((score - 10) / 2) plus half the level, which is 2
            // here: Str 18 gives 4 + 2 = 6, Dex 8 gives -1 + 2 = 1, Con 3 gives -4 + 2 = -2,
            // rounding down rather than toward zero, and Int 6 gives -2 + 2 = 0.
            Assert.Contains("<b>Str</b> 18 (+6)", html);
            Assert.Contains("<b>Dex</b> 8 (+1)", html);
            Assert.Contains("<b>Con</b> 3 (-2)", html);
            Assert.Contains("<b>Int</b> 6 (+0)", html);
        }

        [Fact]
        public void OptionalRowsFollowTheirFields()
        {
            Monster monster = new Monster();
            monster.immune = "fire";
            monster.vulnerable = "5 radiant";
            monster.hpComment = "see below";
            string html = export(monster);
            Assert.Contains("<span class=damagetypemodifiers><b>Immune</b> fire; <b>Vulnerable</b> 5 radiant</span>", html);
            // The Action Points row appears without being set, so a new Monster starts with 1; hp
            // stays 0, and the comment follows the bloodied value after a semicolon.
            Assert.Contains("<b>Action Points</b> 1", html);
            Assert.Contains("<b>Bloodied</b> 0; see below</span>", html);

            monster = new Monster();
            // With action points at 0 and every optional field empty, none of these rows appear,
            // and without a comment the bloodied value has no trailing semicolon.
            monster.actionPoints = 0;
            html = export(monster);
            foreach (string row in new[] { "damagetypemodifiers", "Action Points", "Regeneration",
                "Saving Throws", "Skills", "Equipment", "Bloodied</b> 0;" })
                Assert.DoesNotContain(row, html);
        }

        [Fact]
        public void PowersAreListedInIconOrder()
        {
            Monster monster = new Monster();
            addPower(monster, "Blast", "Area", "", "");
            addPower(monster, "Howl", "None", "", "");
            addPower(monster, "Claw", "Basic Melee", "", "");
            addPower(monster, "Spit", "Ranged", "", "");
            string html = export(monster);
            int claw = html.IndexOf("<b>Claw</b>"), spit = html.IndexOf("<b>Spit</b>");
            int blast = html.IndexOf("<b>Blast</b>"), howl = html.IndexOf("<b>Howl</b>");
            // 0 < claw also fails when Claw is missing, since IndexOf returns -1; the expected
            // order follows the order of the icon choices in the form.
            Assert.True(0 < claw && claw < spit && spit < blast && blast < howl);
        }

        [Fact]
        public void PowerHeadShowsActionRechargeAndKeywords()
        {
            Monster monster = new Monster();
            addPower(monster, "Breath", "Close", "Standard", "Recharge 5+").keywords = "Fire";
            addPower(monster, "Tail", "Melee", "None", "");
            string html = export(monster);
            // The icon is a letter in the icon font before the bold name, the recharge appears in
            // that font after the action, and the keywords follow a diamond entity.
            Assert.Contains("<font face='D&D 4e icons'>c</font> <b>Breath</b> (Standard; recharge " +
                "<font face='D&D 4e icons'>56</font>) &#x2666; <b>Fire</b></span>", html);
            // An action of "None" with no recharge and no keywords leaves just the icon and the
            // name.
            Assert.Contains("<font face='D&D 4e icons'>m</font> <b>Tail</b></span>", html);
        }
    }
}
