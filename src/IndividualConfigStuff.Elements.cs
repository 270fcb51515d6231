/*
 * Builds the mod's option controls on one tab of the options menu, starting at a given point and
 * stepping down one margin per row. The first row pairs the food multiplier label with a text box
 * from ConfigTunnel, and the next three rows each put a checkbox at x with its label 60 to the
 * right. Every element is added to the tab directly.
 */
using RWCustom;
using UnityEngine;
using Menu.Remix.MixedUI;

namespace IndividualFoodBars
{
    public partial class IndividualConfigStuff : OptionInterface
    {
        // Row spacing of Elements, as between the rows of Initialize.
        private const float margin = 30f;

        //Interface Shit!
        public UIelement[] Elements(int page, float x, float y)
        {
            OpLabel opLabel = new OpLabel(new Vector2(x,y), new Vector2(1, 1), "Required food multiplier");
            // page must index an existing entry of Tabs.
            Tabs[page].AddItems(opLabel);
            // The text box starts 30 past the label's right edge as its size reports, so with x of
            // 10 and a label 200 wide it sits at x 240, level with the label.
            UIelement[] ui = plyFoodMul.CreateConfigTunnel(new Vector2((x + 30) + opLabel.size.x, y), "", margin, out float xSize);
            Tabs[page].AddItems(ui);


            // The rows below step down by margin: y, then y − 30, y − 60 and y − 90.
            OpCheckBox opCheckBox = new OpCheckBox(colorlessMeters, new Vector2(x, y - margin))
            {
                description = "Sets each food meters colors to default (stylizes colorlessness or each bar with slugcat colors)"
            };
            Tabs[page].AddItems(opCheckBox);
            opLabel = new OpLabel(new Vector2(x+60, y- margin), new Vector2(1, 1), "Colorless bars");
            Tabs[page].AddItems(opLabel);



            opCheckBox = new OpCheckBox(modifyShelterDoors, new Vector2(x, y - 2*margin))
            {
                description = "Allows one or more players to hold the door from closing until all players are let in automatically."
            };
            Tabs[page].AddItems(opCheckBox);
            opLabel = new OpLabel(new Vector2(x + 60, y - 2 * margin), new Vector2(1, 1), "Shared Shelter Doors");
            Tabs[page].AddItems(opLabel);


            opCheckBox = new OpCheckBox(malnourishedAfterDeath, new Vector2(x, y - 3 * margin))
            {
                description = "All dead players are checked as malnourished (Until they are in a cocoon, in which case they arent)"
            };
            Tabs[page].AddItems(opCheckBox);
            opLabel = new OpLabel(new Vector2(x + 60, y - 3 * margin), new Vector2(1, 1), "Killing Malnourished");
            Tabs[page].AddItems(opLabel);

            

            // Callers get an empty array, since nothing is left for them to add.
            return new UIelement[0];
        }
    }

    public static class ConfigTunnel
    {
        /// <summary>
        /// The option's input control at the given place, the same text box Initialize makes for
        /// it, handed back for the caller to add; xSize is its width.
        /// </summary>
        public static UIelement[] CreateConfigTunnel(this Configurable<float> option, Vector2 pos, string description, float rowHeight, out float xSize)
        {
            // The box is a fixed 70 wide, and the returned array holds just this box.
            OpTextBox textBox = new OpTextBox(option, pos, 70f) { description = description };
            xSize = textBox.size.x;
            return new UIelement[] { textBox };
        }
    }
}
