/*
 * Main window; its constructor applies the designer-set size and title.
 */
using System;
using System.Windows.Forms;

namespace osu_songListener
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
