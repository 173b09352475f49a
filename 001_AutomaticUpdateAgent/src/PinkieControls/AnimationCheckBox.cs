using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Resources;

namespace PinkieControls
{
	public class WinAPI 
	{
		/// <summary>
		/// Fills the three buffers with the theme file, colour and size names; each count gives the
		/// buffer's capacity in characters.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("UxTheme.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern int GetCurrentThemeName(System.Text.StringBuilder pszThemeFileName, int dwMaxNameChars, 
														System.Text.StringBuilder pszColorBuff,  int cchMaxColorChars, 
														System.Text.StringBuilder pszSizeBuff,   int cchMaxSizeChars);
		[System.Runtime.InteropServices.DllImport("UxTheme.dll")]
		public static extern bool IsAppThemed();
	}
}

namespace VelroZa.Controls
{
	/// <summary>
	/// A New Animaion CheckBox
	/// </summary>
	public class AnimationCheckBox : System.Windows.Forms.Control
	{
		#region Enums
		/// <summary>
		/// Constants that indicate State of AnimationCheckBox
		/// </summary>
		public enum ANICHECKSTATE
		{
			UNCHECKED,
			CHECKING,
			CHECKED
		}
		/// <summary>
		/// Constants that indicate Align of CheckBox in the AnimationCheckBox Control
		/// </summary>
		public enum CHECKBOXALIGN
		{
			TopLeft,
			MiddleLeft,
			BottomLeft,
			TopRight,
			MiddleRight,
			BottomRight
		}
		#endregion

		#region Constants
		private const int DEF_WIDTH = 30;
		private const int DEF_HEIGHT = 18;
		private const int DEF_CHECKBOXSIZEX = 16;
		private const int DEF_CHECKBOXSIZEY = 16;
		#endregion

		#region Membervariables
		/// <summary>
		/// The timer for the checking
		/// </summary>
		private System.Windows.Forms.Timer m_timer;

		/// <summary>
		/// Initialize Variable for Visual Studio.Net
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The starting color of the gradient
		/// </summary>
		private System.Drawing.Color m_col1;

		/// <summary>
		/// The ending color of the gradient
		/// </summary>
		private System.Drawing.Color m_col2;
		/// <summary>
		/// Gets or sets the current state of the checkbox
		/// </summary>
		private ANICHECKSTATE m_curState = ANICHECKSTATE.UNCHECKED;
		/// <summary>
		/// Gets or sets the x position
		/// </summary>
		private int xloc = 0;
		/// <summary>
		/// Gets or sets the size of checkbox in the control
		/// </summary>
		private Size m_szAnimationCheckBox = new Size( DEF_CHECKBOXSIZEX, DEF_CHECKBOXSIZEY );
		/// <summary>
		/// Gets or sets the bitmap of the checkbox
		/// </summary>
		private Bitmap m_bmCheckBox = null;
		/// <summary>
		/// Gets or sets the checkbox region
		/// </summary>
		private Region m_clipCheckBoxRegion = null;
		/// <summary>
		/// Gets or sets the text format object
		/// </summary>
		private StringFormat m_fmtText = new StringFormat();
		/// <summary>
		/// Gets or sets the align of checkbox
		/// </summary>
		private CHECKBOXALIGN m_alignCheckBox = CHECKBOXALIGN.MiddleLeft;
		/// <summary>
		/// Gets or sets the align of text
		/// </summary>
		private ContentAlignment m_alignText = ContentAlignment.MiddleLeft;
		/// <summary>
		/// Gets or sets the checkbox rectangle in the control
		/// </summary>
		private Rectangle m_rtCheckBox = new Rectangle();
		/// <summary>
		/// Gets or sets the text display rectangle in the control
		/// </summary>
		private Rectangle m_rtText = new Rectangle();
		/// <summary>
		/// Gets or sets the points
		/// </summary>
		private Point[] m_Points = null;
		#endregion

		#region Constructor,Destructor
		public AnimationCheckBox()
		{
			// Double buffering with all painting in WM_PAINT keeps the timer-driven repaints from
			// flickering.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);

			AdjustTextFormat( ContentAlignment.MiddleLeft );

			Left = Top = 0;
			Width = DEF_WIDTH;
			Height = DEF_HEIGHT;

			m_col1 = Color.Black;
			m_col2 = Color.LightBlue;

			m_Points = new Point[7];
			// Outline of the check mark on a 16 by 16 grid; the last point repeats the first so
			// the path is closed.
			m_Points[0] = new Point(0, 6);
			m_Points[1] = new Point(5, 10);
			m_Points[2] = new Point(15, 0);
			m_Points[3] = new Point(15, 4);
			m_Points[4] = new Point(5, 15);
			m_Points[5] = new Point(0, 10);
			m_Points[6] = new Point(0, 6);

			MakeGradientCheckBoxBrush();
			AdjustCheckImageRegion();
			
			// Required when using Visual Studio.NET
			InitializeComponent();

			// The timer starts at once even though the state starts UNCHECKED; OnPaint returns
			// before drawing the box in that state, so ticks only repaint the box area.
			m_timer.Enabled = true;
		}
		#endregion

		#region Control Initialize
		/// <summary>
		/// Designer Auto-Generate method
		/// Dont touch on it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_timer = new System.Windows.Forms.Timer( components );
			this.m_timer.Tick += new EventHandler( m_timer_Tick );
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets state of Ani-Checkbox
		/// </summary>
		[	Category("Ani-Progress Checkbox Property"),
			Description("Gets or sets state of Ani-Checkbox")	]
		public ANICHECKSTATE CHECKSTATE
		{
			get { return m_curState; }
			set
			{
				m_curState = value;

				// The timer runs only while CHECKING; for the other states the box is shown still
				// at whatever offset it last had.
				if ( m_curState == ANICHECKSTATE.CHECKING )
					m_timer.Enabled = true;
				else
				{
					m_timer.Enabled = false;
					// Repaints so the box appears or disappears at once after the timer stops.
					Invalidate();
				}
			}
		}
		/// <summary>
		/// Gets or sets size of Ani-Propgress Checkbox
		/// </summary>
		[	Category("Ani-Progress Checkbox Property"),
			Description("Gets or sets size of Ani-Propgress Checkbox")	]
		public Size CheckBitmapSize
		{
			get{ return m_szAnimationCheckBox; }
			set
			{
				m_szAnimationCheckBox = value;

				// The rectangles are recalculated before the region and bitmap are rebuilt, since
				// both are sized from the new box size.
				AdjustAnimationCheckBoxRect_TextRect();
				AdjustCheckImageRegion();
				MakeGradientCheckBoxBrush();

				Invalidate();
			}
		}
		/// <summary>
		/// Gets or sets the location of checkbox
		/// </summary>
		[	Category("Ani-Progress Checkbox Property"),
			Description("Gets or sets the location of checkbox")	]
		public CHECKBOXALIGN CheckBoxAlign
		{
			get{ return m_alignCheckBox; }
			set
			{
				m_alignCheckBox = value;
				AdjustAnimationCheckBoxRect_TextRect();
				Invalidate();
			}
		}
		/// <summary>
		/// Gets or sets the Align of Text in the Ani-Progress check box
		/// </summary>
		[	Category("Ani-Progress Checkbox Property"),
			Description("Gets or sets the Align of Text in the Ani-Progress check box")	]
		public ContentAlignment TextAlign
		{
			get{ return m_alignText; }
			set { m_alignText = value; AdjustTextFormat( m_alignText ); Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the starting color of the gradient for Animation CheckBox
		/// </summary>
		[	Description("Gets or sets the starting color of the gradient for Animation CheckBox"),
			Category("Animcation Checkbox Property")	]
		public Color BeginGradientColor
		{
			get{ return m_col1; }
			set { m_col1 = value; MakeGradientCheckBoxBrush(); Invalidate(); }
		}
		/// <summary>
		/// Gets or sets the ending color of the gradient for Animation CheckBox
		/// </summary>
		[	Description("Gets or sets the ending color of the gradient for Animation CheckBox"),
			Category("Animcation Checkbox Property")	]
		public Color EndGradientColor
		{
			get{ return m_col2; }
			set { m_col2 = value; MakeGradientCheckBoxBrush(); Invalidate(); }
		}
		#endregion

		#region Overrides
		protected override void OnTextChanged(EventArgs e)
		{
			Invalidate();
			// Repaints because the label text is drawn by OnPaint, not by the base control.
			base.OnTextChanged (e);
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			AdjustAnimationCheckBoxRect_TextRect();
			base.OnSizeChanged (e);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			Rectangle rc = ClientRectangle;
			Graphics g = e.Graphics;
			Rectangle cbrt = m_rtCheckBox;
			Rectangle trt = m_rtText;
		
			// Draw Text
			using ( SolidBrush brush = new SolidBrush( ForeColor ) )
				g.DrawString( Text, Font, brush, trt, m_fmtText );

			// If State is Animation Checkbox is UNCHECKED,Then ends.
			if ( m_curState == ANICHECKSTATE.UNCHECKED ) return;
		
			// Draw CheckBox
			Region curClip = m_clipCheckBoxRegion.Clone();
			// The clip region is built at the origin, so it is moved to the check box rectangle on
			// a clone; translating m_clipCheckBoxRegion itself would shift it further on every
			// paint.
			curClip.Translate( cbrt.Left, cbrt.Top );

			Region oldClip = g.Clip;
			g.Clip = curClip;

			Rectangle srctmp = new Rectangle( 0, 0, cbrt.Width, cbrt.Height );

			Rectangle src2 = srctmp;
			// Source strip for the wrap-around: the rightmost xloc pixels of the bitmap, drawn at
			// the box's left edge to fill the gap left by the shifted first draw.
			src2.X = src2.Width-xloc; src2.Width = xloc;

			// The whole bitmap is drawn shifted right by xloc; the part past the box is cut off by
			// the clip, so together with the next draw the gradient appears to scroll. Example:
			// width 16, xloc 5 draws bitmap columns 0..10 at box columns 5..15 and columns 11..15
			// at box columns 0..4.
			g.DrawImage( m_bmCheckBox, cbrt.Left+xloc, cbrt.Top, srctmp, GraphicsUnit.Pixel );

			g.DrawImage( m_bmCheckBox, cbrt.Left, cbrt.Top, src2, GraphicsUnit.Pixel );

			// Release region;
			g.Clip = oldClip;
			oldClip.Dispose();
			curClip.Dispose();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Make a StringFormat object by ContentStyle
		/// </summary>
		/// <param name="ca"></param>
		private void AdjustTextFormat( ContentAlignment ca )
		{
			// Each check sets only one property, so vertical and horizontal alignment are chosen
			// independently.
			if( ca == ContentAlignment.TopCenter || ca == ContentAlignment.TopLeft || ca == ContentAlignment.TopRight )
				m_fmtText.LineAlignment = StringAlignment.Near;
			if( ca == ContentAlignment.MiddleCenter || ca == ContentAlignment.MiddleLeft || ca == ContentAlignment.MiddleRight )
				m_fmtText.LineAlignment = StringAlignment.Center;
			if( ca == ContentAlignment.BottomCenter || ca == ContentAlignment.BottomLeft || ca == ContentAlignment.BottomRight )
				m_fmtText.LineAlignment = StringAlignment.Far;

			if( ca == ContentAlignment.TopLeft || ca == ContentAlignment.MiddleLeft || ca == ContentAlignment.BottomLeft )
				m_fmtText.Alignment = StringAlignment.Near;
			if( ca == ContentAlignment.TopCenter || ca == ContentAlignment.MiddleCenter || ca == ContentAlignment.BottomCenter )
				m_fmtText.Alignment = StringAlignment.Center;
			if( ca == ContentAlignment.TopRight || ca == ContentAlignment.MiddleRight || ca == ContentAlignment.BottomRight )
				m_fmtText.Alignment = StringAlignment.Far;
		}
		/// <summary>
		/// Adjust Rect for Checkbox and Text depending on Constant for align
		/// </summary>
		private void AdjustAnimationCheckBoxRect_TextRect()
		{
			Rectangle rc = ClientRectangle;

			// Make a rectangle for checkbox by user setting
			Rectangle cbrt = new Rectangle( 0, 0, DEF_CHECKBOXSIZEX, DEF_CHECKBOXSIZEY );
			cbrt.Width = m_szAnimationCheckBox.Width;
			cbrt.Height = m_szAnimationCheckBox.Height;

			// Make a rectangle for text
			Rectangle trt = new Rectangle( 0, 0, rc.Width-cbrt.Width, rc.Height );
			// For left alignments the text starts right after the box; for right alignments the
			// text stays at X 0 and the box sits at the right edge.
			if( m_alignCheckBox == CHECKBOXALIGN.MiddleLeft || m_alignCheckBox == CHECKBOXALIGN.TopLeft || m_alignCheckBox == CHECKBOXALIGN.BottomLeft )
			{
				cbrt.X = 0;
				trt.X = cbrt.Width;
			}
			else
			{
				cbrt.X = rc.Width-cbrt.Width;
			}
			
			// Adjust Y
			if( m_alignCheckBox == CHECKBOXALIGN.MiddleLeft || m_alignCheckBox == CHECKBOXALIGN.MiddleRight )
				cbrt.Y = rc.Height/2 - cbrt.Height/2;

			// Top alignments keep Y at 0.
			if( m_alignCheckBox == CHECKBOXALIGN.BottomLeft || m_alignCheckBox == CHECKBOXALIGN.BottomRight )
				cbrt.Y = rc.Height-cbrt.Height;

			// Assign
			m_rtCheckBox = cbrt;
			m_rtText = trt;
		}
		/// <summary>
		/// Make a clip region
		/// </summary>
		private void AdjustCheckImageRegion()
		{
			System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
			Point[] list = new Point[m_Points.Length];
			m_Points.CopyTo( list, 0 );
			for( int n=0; n<list.Length; n++ )
			{
				// Scales the template outline, drawn for a 16 by 16 box, to the current box size.
				// Integer division truncates, e.g. X 15 at width 20 gives 15*20/16 = 18.
				list[n].X = list[n].X*m_szAnimationCheckBox.Width/DEF_CHECKBOXSIZEX;
				list[n].Y = list[n].Y*m_szAnimationCheckBox.Height/DEF_CHECKBOXSIZEY;
			}
			gp.AddLines( list );
			
			m_clipCheckBoxRegion = new Region( gp );	
		}
		/// <summary>
		/// Make a gradient Brush
		/// </summary>
		private void MakeGradientCheckBoxBrush()
		{
			// The old bitmap is released because this runs again whenever the size or either
			// colour changes.
			if( m_bmCheckBox != null ) m_bmCheckBox.Dispose();

			Graphics g = null, memg = null;

			// Runs first so m_rtCheckBox holds the current size before the bitmap is made to match
			// it.
			AdjustAnimationCheckBoxRect_TextRect();
			Rectangle rc = m_rtCheckBox;

			// The two halves overlap by one pixel so no unpainted seam is left when the width is
			// odd or the gradient is rounded. Example: width 16 gives rt1 at 0..8 and rt2 at
			// 8..16.
			Rectangle rt1 = new Rectangle( 0, 0, rc.Width/2+1, rc.Height );
			Rectangle rt2 = new Rectangle( rc.Width/2, 0, rc.Width/2+1, rc.Height );

			// The halves run black to blue and blue to black, so the bitmap's left and right edges
			// match and the wrap in OnPaint shows no visible jump.
			System.Drawing.Drawing2D.LinearGradientBrush brush1 = new System.Drawing.Drawing2D.LinearGradientBrush( rt1, m_col1, m_col2, System.Drawing.Drawing2D.LinearGradientMode.Horizontal );
			System.Drawing.Drawing2D.LinearGradientBrush brush2 = new System.Drawing.Drawing2D.LinearGradientBrush( rt2, m_col2, m_col1, System.Drawing.Drawing2D.LinearGradientMode.Horizontal );

			// Reading Handle forces the window handle to be created, so this method needs a live
			// control even when called from the constructor.
			memg = Graphics.FromHwnd( Handle );
			m_bmCheckBox = new Bitmap( rc.Width, rc.Height, memg );
			memg.Dispose();

			g = Graphics.FromImage( m_bmCheckBox );
			g.FillRectangle( brush2, rt2 );
			g.FillRectangle( brush1, rt1 );
			g.Dispose();

			brush1.Dispose();
			brush2.Dispose();
		}
		#endregion

		#region Control methods
		private void m_timer_Tick(object sender, System.EventArgs e)
		{
			xloc++;
			
			// Wraps xloc back to 0 once it reaches the box width, so the scroll offset stays in
			// 0..width-1 and the source strip in OnPaint never starts before column 0.
			if( xloc >= m_rtCheckBox.Width )
			{
				xloc = 0;
			}

			// Only the check box rectangle is repainted on each tick, leaving the text untouched.
			Invalidate( m_rtCheckBox );
		}
		#endregion
	}
}
