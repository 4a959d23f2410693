/*
 * Builds a bindable list of named WPF colors. On construction it clears itself and reads every
 * System.Drawing.KnownColor name. It drops names that are also properties of
 * System.Drawing.SystemColors, which are the desktop theme colors. It then converts each remaining
 * name into a WPF Color.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Media;

namespace TelriTra.WorshipManager
{
    public class WMColor
    {
        private String _text;
        private Color _color;
        public WMColor(Color color, String text)
        {
            _text = text;
            _color = color;
        }

        public String Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public override String ToString()
        {
            // Returns the color's string form, such as "#FFFF0000", rather than its name.
            return _color.ToString();
        }
    }

    public class ColorsCollection : ObservableCollection<WMColor>
    {
        public ColorsCollection()
        {
            this.Update();
        }

        private void Update()
        {
            this.Clear();

            String[] SysColorNames = Enum.GetNames(typeof(System.Drawing.KnownColor));
            String[] SystemColors = new String[typeof(System.Drawing.SystemColors).GetProperties().Length];
            int i = 0;
            foreach (System.Reflection.PropertyInfo p in typeof(System.Drawing.SystemColors).GetProperties())
                SystemColors[i++] = p.Name;

            System.Collections.Generic.List<String> l = new System.Collections.Generic.List<string>();
            // Names such as "Control" or "WindowText" match a SystemColors property and are
            // skipped, while "Red" is kept.
            foreach (String str in SysColorNames)
                if (Array.IndexOf(SystemColors, str) < 0)
                    l.Add(str);

            foreach (String item in l)
            {
                // ColorConverter throws on a name it does not recognize, so such a name makes the
                // constructor fail.
                Color col = (Color)ColorConverter.ConvertFromString(item);
                this.Add(new WMColor(col, item));
            }
        }
    }
}
