/*
 * Pairs a display name with an integer value and optional bitmap; ToString returns only the name,
 * so that is the item's text.
 */
using System.Drawing;

namespace App.Tools
{
    public class ListItem
    {
        public string name { get; set; } = "";
        public int value { get; set; } = -1;

        public Bitmap icon = null;

        public ListItem()
        {
        }

        public ListItem(string _name, int _value)
        {
            name = _name;
            value = _value;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
