namespace Caltatec.SPGenerator
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Draws an etched horizontal separator line.
	/// </summary>
	public class EtchedLine  : System.Windows.Forms.Control
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		public EtchedLine()
		{
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;

			// draw the dark etching line
			using (Pen pen = new Pen(Color.FromArgb(128, 128, 128)))
			{
				// The grey line sits on row 0 and the white highlight on row 1, so the control
				// needs a height of at least 2 pixels to show both.
				g.DrawLine(pen, new Point(0, 0), new Point(this.Width, 0));
			}

			// draw the highlight etching line
			g.DrawLine(Pens.White, new Point(0, 1), new Point(this.Width, 1));

			// call the base OnPaint
			base.OnPaint(pe);
		}

		protected override Size DefaultSize
		{
			// A height of 2 matches the two one-pixel rows drawn in OnPaint.
			get {return new Size(75, 2);}
		}

		[Browsable(true), Category("Layout"), 
		Description("Gets/Sets the width of the line")]
		public int Width
		{
			get {return this.Size.Width;}
			// Setting the width always resets the height to 2, so the line cannot be stretched
			// vertically through this property.
			set {this.Size = new Size(value, 2);}
		}
	}

}
