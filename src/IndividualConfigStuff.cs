/*
 * Builds this mod's options screen in Remix. The constructor binds four saved settings with their
 * defaults, and Initialize lays out one tab. Initialize first resets the static element list, then
 * the layout helpers each append a control and its label to that list, and DrawAllOptions hands
 * the whole list to the tab. The helpers depend on that order: they add to the list, and only
 * elements added before DrawAllOptions appear on the tab.
 */
using IndividualFoodBars;
using Menu.Remix.MixedUI;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IndividualFoodBars
{
    public partial class IndividualConfigStuff : OptionInterface
    {
        /// <summary>
        /// Static and shared; it stays null until Initialize assigns it, so the helpers below
        /// cannot run before that.
        /// </summary>
        public static List<UIelement> elements;
        public readonly Configurable<float> plyFoodMul;
        public readonly Configurable<bool> malnourishedAfterDeath;
        public readonly Configurable<bool> modifyShelterDoors;
        public readonly Configurable<bool> colorlessMeters;
        public IndividualConfigStuff(Main modInstance)
        {
            // The multiplier defaults to 1, which leaves food values unchanged.
            plyFoodMul = this.config.Bind<float>("plyFoodMul", 1f, ConfigDescription());
            malnourishedAfterDeath = this.config.Bind<bool>("malnourishedAfterDeath", true, ConfigDescription());
            modifyShelterDoors = config.Bind<bool>("modifyShelterDoors", true, ConfigDescription());
            colorlessMeters = config.Bind<bool>("colorlessMeters", false, ConfigDescription());
        }
        public override void Initialize()
        {
            OpTab opTab1 = new OpTab(this, "Options");
            this.Tabs = new OpTab[]{ opTab1 };
            // A fresh list on each Initialize call keeps controls from an earlier layout out of
            // this tab.
            elements = new List<UIelement>();
            // Rows step down the screen from y 550, with 30 units between the checkbox rows.
            BigText(25f, 550f, "Options");
            TextBox(plyFoodMul, 25f, 500, 70f, "Food Multiplier", "Multiplies the food value by this amount, either reducing or doubling it depending on the value (decimals work)");
            CheckBox(malnourishedAfterDeath, 25f, 470f, "Malnourishment After Death", "Makes a player malnourished if they died during a cycle, becoming malnourished next cycle");
            CheckBox(modifyShelterDoors, 25f, 440f, "Modified Shelter Door Conditions", "Changes shelter door closing conditions to allow for malnourished players to hibernate without enough food (made with 2 players in mind)");
            CheckBox(colorlessMeters, 25f, 410f, "Colorless Food Meters", "Disables the color of all food meters");

            DrawAllOptions(opTab1);
        }
        public override void Update()
        {
        }

        private ConfigurableInfo ConfigDescription()
        {
            // Every setting gets an empty description and no value range or tags.
            return new ConfigurableInfo("", null, "", Array.Empty<object>());
        }
        private void CheckBox(Configurable<bool> configurable, float posX, float posY, string name, string description)
        {
            OpCheckBox opCheckBox = new OpCheckBox(configurable, posX, posY);
            opCheckBox.description = description;
            elements.Add(opCheckBox);
            // The label sits 40 units right of the checkbox, on the same row.
            elements.Add(new OpLabel(posX + 40f, posY, name, false));
        }
        private void Slider(Configurable<float> configurable, float posX, float posY, int length, byte decimalNum, bool vertical, string name, string description)
        {
            // The slider sits 30 units below the given point so the label drawn at that point is
            // above it.
            OpFloatSlider opSlider = new OpFloatSlider(configurable, new Vector2(posX, posY - 30f), length, decimalNum, vertical);
            opSlider.description = description;
            elements.Add(opSlider);
            elements.Add(new OpLabel(posX, posY, name, false));
        }
        private void TextBox(Configurable<float> configurable, float posX, float posY, float sizeX, string name, string description)
        {
            OpTextBox opText = new OpTextBox(configurable, new Vector2(posX, posY), sizeX);
            opText.description = description;
            elements.Add(opText);
            // The label follows the box with a 10-unit gap, so for x 25 and width 70 it starts at
            // 105.
            elements.Add(new OpLabel(posX + sizeX + 10, posY, name, false));
        }
        private void BigText(float posX, float posY, string text)
        {
            elements.Add(new OpLabel(posX, posY, text, true));
        }
        private void DrawAllOptions(OpTab opTab)
        {
            opTab.AddItems(elements.ToArray());
        }
    }
}
