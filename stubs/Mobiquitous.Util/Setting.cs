// Stand-in for the maker's Mobiquitous.Util library (not in the repository, served by no registry):
// the Setting class that CaptureForm calls, one "name<TAB>value" line a setting.
using System;
using System.Collections;
using System.IO;

namespace Mobiquitous.Util
{
    public class Setting
    {
        private const String Delimiter = "\t";

        private String file;
        private Hashtable values = new Hashtable();
        private ArrayList names = new ArrayList();

        public Setting(String file)
        {
            this.file = file;
        }

        public void Set(String name, String value)
        {
            if (!values.Contains(name)) names.Add(name);
            values[name] = value;
        }

        public bool Get(String name, ref String value)
        {
            if (!values.Contains(name)) return false;
            value = (String)values[name];
            return true;
        }

        public bool Load()
        {
            try
            {
                foreach (String line in File.ReadAllLines(file))
                {
                    int pos = line.IndexOf(Delimiter);
                    if (pos > 0) Set(line.Substring(0, pos), line.Substring(pos + 1));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Save()
        {
            using (StreamWriter sw = new StreamWriter(file))
            {
                foreach (String name in names)
                {
                    sw.WriteLine(name + Delimiter + values[name]);
                }
            }
        }
    }
}
