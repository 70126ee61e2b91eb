/*
 * Records an ordered list of configuration edits in two parallel lists, where index i holds an
 * operation code and the ConfigValue it applies to, and readers walk 0 to size()-1 with getOp and
 * getValue. The static diff103to102 stays empty until initDiffs appends its five removals, and
 * each further call appends them again.
 */
using System;
using System.Collections.Generic;
using CalraLor;
using System.Linq;

namespace WinGraph
{
    public class WHConfigDiff
    {
        /// <summary>
        /// Operation code for removals; addValue stores its position argument unchecked, so a
        /// position of -1 reads back as a removal.
        /// </summary>
        public const int REMOVE_VALUE = -1;

        public static WHConfigDiff diff103to102 = new WHConfigDiff();
        

        private List<int> operations;
        private List<ConfigValue> values;

        public WHConfigDiff()
        {
            operations = new List<int>();
            values = new List<ConfigValue>();
        }

        public void addValue(ConfigValue val, int position)
        {
            operations.Add(position);
            values.Add(val);
        }

        public void removeValue(string val)
        {
            ConfigValue cv = WHConfig.Instance.NominalValues.VALUES.get(val);
            operations.Add(REMOVE_VALUE);
            values.Add(cv);
        }

        public int size()
        {
            return values.Count();
        }

        public int getOp(int i)
        {
            return operations[i];
        }

        public ConfigValue getValue(int i)
        {
            return values[i];
        }

        public static void initDiffs()
        {
            diff103to102.removeValue("5c_nautilus_ldn_address");
            diff103to102.removeValue("5d_t4c_ldn_address");
            diff103to102.removeValue("5e_ras_ldn_address");
            diff103to102.removeValue("6h_dhcp_enabled");
            diff103to102.removeValue("6i_static_ip_address");
        }
    }

}
