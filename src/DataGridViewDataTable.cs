/*
 * Holds a DataGridView and a DataTable as two independent settable properties.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace FogofDM {
    [Serializable()]
    public class DataGridViewDataTable {
        public DataGridView _DataGridView { get; set; }
        public DataTable _DataTable { get; set; }
    }

}
