using RWCustom;
using UnityEngine;
using Menu.Remix.MixedUI;

namespace IndividualFoodBars
{
    public partial class IndividualConfigStuff : OptionInterface
    {
        public Configurable<int> plyFoodMul; //Food multiplier decides a multiple of the available pips

        public Configurable<bool> colorlessMeters; //Doesnt show character color
        public Configurable<bool> modifyShelterDoors; //Changes shelter door behavior to require all players to decide with their food states in mind
        public Configurable<bool> malnourishedAfterDeath; // Any player that dies from suicide (notably doesnt override anything from other mods) is considered malnourished.

        public IndividualConfigStuff(Main mod) {
            colorlessMeters = config.Bind<bool>("colorlessMeters", false); //Doesnt show character color
            modifyShelterDoors = config.Bind<bool>("modifyShelterDoors", true); //Changes shelter door behavior to require all players to decide with their food states in mind
            malnourishedAfterDeath = config.Bind<bool>("malnourishedAfterDeath", false); // Any player that dies from suicide (notably doesnt override anything from other mods) is considered malnourished.
            // The key is "foodCount", not the field name, so the saved value is found under that
            // key. The value is limited to 1–3.
            plyFoodMul = config.Bind<int>("foodCount", 1, new ConfigAcceptableRange<int>(1, 3)); //A multiplier on required food to advance (or get in this moment, the preexisting values)
        }

        //Interface Shit!
        public UIelement[] Elements(int page, float x, float y)
        {
            OpLabel opLabel = new OpLabel(new Vector2(x,y), new Vector2(1, 1), "Required food multiplier");
            Tabs[page].AddItems(opLabel);
            UIelement[] ui = plyFoodMul.CreateConfigTunnel(new Vector2((x + 30) + opLabel.size.x, y), "", margin, out float xSize);
            Tabs[page].AddItems(ui);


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

            

            // The elements are added to the tab directly, so the returned array is always empty.
            return new UIelement[0];
        }
    }
}
