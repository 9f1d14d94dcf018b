/*
 * Windows Forms window titled "test" with no controls. The constructor only runs
 * InitializeComponent, and Dispose releases the components container when disposing is true.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalsaLor
{
	public class test : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "test";
		}

        public test()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
	}
}
