/*
 * Holds one network setting and turns it into one tab-separated line and back. ToString writes
 * seven fields in the order id, name, host, path, user, password, flag, and Parse reads them in
 * the same order. If the flag is false, the password is written as an empty field, so Parse gives
 * back an empty password.
 */
using System;

namespace PanoramaCam
{
    public class NetSetting
    {
        private const String Delimiter = "\t";

        public int id;
        public string name;
        public string host;
        public string path;
        public string user;
        public string pass;
        public bool savePassFlag;

        public NetSetting(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public NetSetting(int id, String name, string host, string path, string user, string pass, Boolean savePassFlag)
        {
            this.id = id;
            this.name = name;
            this.host = host;
            this.path = path;
            this.user = user;
            this.pass = pass;
            this.savePassFlag = savePassFlag;
        }

        /// <summary>
        /// Returns null if there are fewer than seven fields or the id or flag will not parse.
        /// Fields after the seventh are ignored.
        /// </summary>
        public static NetSetting Parse(String line)
        {
            String[] arrItems = line.Split(Delimiter.ToCharArray());

            if (arrItems.Length < 7)
            {
                return null;
            }

            try
            {
                int id;
                Boolean savePassFlag = Boolean.Parse(arrItems[6]);

                id = int.Parse(arrItems[0]);
                return new NetSetting(id, arrItems[1], arrItems[2], arrItems[3], arrItems[4], arrItems[5], savePassFlag);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override string ToString()
        {
            String savePass;
            if (!savePassFlag) savePass = "";
            else savePass = pass;

            // Index 0 is the delimiter, so {1}..{7} are the fields. For example, id 2 with the
            // flag off gives "2\tname\thost\tpath\tuser\t\tFalse".
            return String.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}", Delimiter, id, name, host, path, user, savePass, savePassFlag);
        }
    }
}
