/*
 * Draws rounded rectangles, soft drop shadows and circular image crops with GDI+. fillRRect and
 * drawRRect build their outline with getGraphicsPath and dispose their brush, pen and path when
 * done. DrawPeiRect instead uses the Bezier-cornered GetFilletRect path, both for its gradient
 * brush and for the filled shape. The drawShadow overloads paint four gradient bands around a
 * rectangle, and CutEllipse returns a new bitmap that the caller owns.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace jallaza.project.jyq.Tools
{
    public class CDraw
    {
        /// <summary>
        /// 绘制实心圆角矩形
        /// </summary>
        /// <param name="rectangle">原始矩形</param>
        /// <param name="g">Graphics绘图对象</param>
        /// <param name="_radius">圆角半径</param>
        /// <param name="color">颜色</param>
        /// <param name="type">0表示4条圆角</param>
        public static void fillRRect(Rectangle rectangle, Graphics g, int _radius, Color color, int type = 0)
        {
            // The outline is 2 pixels narrower and 1 pixel shorter than the rectangle, so a 100x40
            // rectangle fills a 98x39 shape from the same top-left corner.
            using (Brush brush = new SolidBrush(color))
            using (GraphicsPath path = getGraphicsPath(rectangle.X, rectangle.Y, rectangle.Width-2, rectangle.Height-1, _radius, type))
            {
                g.FillPath(brush, path);
            }
        }
        /// <summary>
        /// 绘制空心矩形
        /// </summary>
        public static void drawRRect(Rectangle rectangle, Graphics g, int _radius, Color color, int type = 0)
        {
            // Uses the same shrunken outline as fillRRect, so a filled shape and an outlined shape
            // drawn on one rectangle line up.
            using (Pen pen = new Pen(color))
            using (GraphicsPath path = getGraphicsPath(rectangle.X, rectangle.Y, rectangle.Width - 2, rectangle.Height - 1, _radius, type))
            {
                g.DrawPath(pen, path);
            }
        }
        /// <summary>
        /// 获取圆角矩形路径
        /// </summary>
        /// <param name="type">0表示4条圆角</param>
        public static GraphicsPath getGraphicsPath(int x, int y, int width, int height, int radius, int type = 0)
        {
            // AddArc takes radius as the width and height of the arc's bounding box, so each
            // corner curve spans radius pixels; with x=0, y=0, width=100 and radius=10, the
            // top-left arc sits in (0,0,10,10) and the top-right arc in (90,0,10,10).
            GraphicsPath path = new GraphicsPath();
            path.AddArc(x, y, radius, radius, 180, 90);//左上
            path.AddArc(x + width - radius, y, radius, radius, 270, 90);//右上
            // Any type other than 0 keeps the top corners round and squares the bottom: three
            // short lines trace the right edge, the bottom and the left edge, and the path joins
            // each one to the previous point, which fills in square corners.
            if (type == 0)
            {
                path.AddArc(x + width - radius, y + height - radius, radius, radius, 0, 90);//右下
                path.AddArc(x, y + height - radius, radius, radius, 90, 90);//左下
            }
            else
            {
                path.AddLine(x+width, y+height-radius/2, x+width,y+height);
                path.AddLine(x+width-radius/2, y+height, x+radius/2, y + height);
                path.AddLine(x, y + height, x, y+height-radius/2);
            }
            // Closing the figure adds the left edge from the last point back to the start of the
            // first arc.
            path.CloseAllFigures();
            return path;
        }
        /// <summary>
        /// 绘制阴影
        /// </summary>
        /// <param name="rectangle">Rectangle()</param>
        /// <param name="g">Graphics绘图</param>
        /// <param name="width">阴影宽度</param>
        public static void drawShadow(Rectangle rectangle, Graphics g, int width = 5)
        {
            // This is the shadow colour where the band meets the rectangle: black at alpha 25,
            // fading to Transparent at the band's outer edge.
            Color endColor = Color.FromArgb(25, 0, 0, 0);
            // The left and top bands are 70% of width, truncated, while the right and bottom bands
            // get the full width; width 5 gives 3 pixels on the left and top and 5 on the right
            // and bottom.
            int width1 = (int)(width * 0.7), width2 = (int)(width * 0.7);
            // Points 0, 1, 6 and 7 are the outer corners (top-left, top-right, bottom-left,
            // bottom-right); points 2, 3, 4 and 5 are the rectangle's own corners in the same
            // order.
            Point[] points = new Point[]{
               new Point(rectangle.X - width2, rectangle.Y - width1),
               new Point(rectangle.X + rectangle.Width+width, rectangle.Y - width1),
               new Point(rectangle.X, rectangle.Y),
               new Point(rectangle.X + rectangle.Width, rectangle.Y),
               new Point(rectangle.X, rectangle.Y + rectangle.Height),
               new Point(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height),
               new Point(rectangle.X - width2, rectangle.Y + rectangle.Height + width),
               new Point(rectangle.X + rectangle.Width+width, rectangle.Y + rectangle.Height + width)
            };
            // The gradient runs from one pixel past the outer right edge to the rectangle's right
            // edge, so the band is clear on the outside and darkest against the rectangle.
            LinearGradientBrush brush = new LinearGradientBrush(
                new Point(points[1].X + 1, 0), new Point(points[3].X, 0),
                Color.Transparent,endColor);
            // The right band is the trapezoid between the outer and inner right edges; each brush
            // is disposed before the next one is created.
            g.FillPolygon(brush, new Point[] { points[1], points[7], points[5], points[3] });
            brush.Dispose();

            // The left band, with its gradient mirrored to start one pixel left of the outer edge.
            brush = new LinearGradientBrush(new Point(points[0].X - 1, 0), new Point(points[2].X, 0), Color.Transparent, endColor);
            g.FillPolygon(brush, new Point[] { points[0], points[6], points[4], points[2] });
            brush.Dispose();
            // The top band uses a vertical gradient that starts one pixel above the outer top
            // edge.
            brush = new LinearGradientBrush(new Point(0, points[0].Y - 1), new Point(0, points[3].Y), Color.Transparent, endColor);
            g.FillPolygon(brush, new Point[] { points[0], points[1], points[3], points[2] });
            brush.Dispose();
            // The bottom band, with its gradient starting one pixel below the outer bottom edge.
            brush = new LinearGradientBrush(new Point(0, points[6].Y + 1), new Point(0, points[4].Y), Color.Transparent, endColor);
            g.FillPolygon(brush, new Point[] { points[4], points[5], points[7], points[6] });
            brush.Dispose();
        }

        /// <summary>
        /// 绘制阴影
        /// </summary>
        public static void drawShadow(Rectangle rectangle, Graphics g, int radius, int width)
        {
            // Builds the same eight points and the same four bands as the overload above, with the
            // same split of 70% and full width.
            Color endColor = Color.FromArgb(25, 0, 0, 0);
            int width1 = (int)(width*0.7), width2 = (int)(width*0.7);
            Point[] points = new Point[]{
               new Point(rectangle.X - width2, rectangle.Y - width1),
               new Point(rectangle.X + rectangle.Width+width, rectangle.Y - width1),
               new Point(rectangle.X, rectangle.Y),
               new Point(rectangle.X + rectangle.Width, rectangle.Y),
               new Point(rectangle.X, rectangle.Y + rectangle.Height),
               new Point(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height),
               new Point(rectangle.X - width2, rectangle.Y + rectangle.Height + width),
               new Point(rectangle.X + rectangle.Width+width, rectangle.Y + rectangle.Height + width)
            };

            LinearGradientBrush brush = new LinearGradientBrush(new Point(points[1].X + 1, 0), new Point(points[3].X, 0), Color.Transparent, endColor);
            g.FillPolygon(brush, new Point[] { points[1], points[7], points[5], points[3] });
            brush.Dispose();

            brush = new LinearGradientBrush(new Point(points[0].X - 1, 0), new Point(points[2].X, 0), Color.Transparent, endColor);
            g.FillPolygon(brush, new Point[] { points[0], points[6], points[4], points[2] });
            brush.Dispose();
            brush = new LinearGradientBrush(new Point(0, points[0].Y - 1), new Point(0, points[3].Y), Color.Transparent, endColor);
            g.FillPolygon(brush, new Point[] { points[0], points[1], points[3], points[2] });
            brush.Dispose();
            brush = new LinearGradientBrush(new Point(0, points[6].Y + 1), new Point(0, points[4].Y), Color.Transparent, endColor);
            g.FillPolygon(brush, new Point[] { points[4], points[5], points[7], points[6] });
            brush.Dispose();
        }

        public static void DrawPeiRect(Graphics g, RectangleF rect)
        {
            // The brush path has 20-pixel corners and the filled path has 3-pixel corners, both on
            // the same rect, so the two shapes differ only at the corners.
            GraphicsPath pathBrush = CDraw.GetFilletRect(rect, 20, 20, 20, 20);
            PathGradientBrush brush = new PathGradientBrush(pathBrush);
            // For a PathGradientBrush, position 0 is the path boundary and 1 is the centre: clear
            // at the edge, alpha 10 at 3% inward, alpha 30 at 15%, and alpha 50 at the centre.
            Color[] colorArray = new Color[] { Color.Transparent, Color.FromArgb(10, 0, 0, 0), Color.FromArgb(30, 0, 0, 0), Color.FromArgb(50, 0, 0, 0) };
            float[] relativePositions = new float[] { 0f, 0.03f, 0.15f, 1f };
            ColorBlend blend = new ColorBlend();
            blend.Colors = colorArray;
            blend.Positions = relativePositions;
            brush.InterpolationColors = blend;
            // Changes the caller's Graphics to high-quality smoothing, and the setting stays after
            // this method returns.
            g.SmoothingMode = SmoothingMode.HighQuality;
            GraphicsPath pathFill = CDraw.GetFilletRect(rect, 3, 3, 3, 3);
            g.FillPath(brush, pathFill);
            pathFill.Dispose();
            brush.Dispose();
            pathBrush.Dispose();
        }
        /// <summary>
        /// 路径
        /// </summary>
        /// <returns>圆角矩形的路径</returns>
        public static GraphicsPath GetFilletRect(RectangleF r, float r1, float r2, float r3, float r4)
        {
            //半径不能大于矩形的水平外切线  
            //r1 不能大于min(width,height)/2;   
            float X = r.X;
            float Y = r.Y;
            float Width = r.Width;
            float height = r.Height;
            GraphicsPath path = new GraphicsPath();
            // Each corner is a cubic Bezier whose two middle control points sit on the rectangle's
            // corner; the curve meets the straight edges r1 to r4 from that corner, where r1 is
            // top-left, r2 top-right, r3 bottom-right and r4 bottom-left.
            path.AddBezier(X, Y + r1, X, Y, X + r1, Y, X + r1, Y);
            path.AddLine(X + r1, Y, X + Width - r2, Y);
            path.AddBezier(X + Width - r2, Y, X + Width, Y, X + Width, Y + r2, X + Width, Y + r2);
            path.AddLine(X + Width, Y + r2, X + Width, Y + height - r3);
            path.AddBezier(X + Width, Y + height - r3, X + Width, (Y + height), X + Width - r3, (Y + height), X + Width - r3, Y + height);
            path.AddLine(X + Width - r3, Y + height, X + r4, Y + height);
            path.AddBezier(X + r4, Y + height, X, Y + height, X, Y + height - r4, X, Y + height - r4);
            // The last line ends at the start point of the first curve, so the outline returns to
            // where it began.
            path.AddLine(X, Y + height - r4, X, Y + r1);
            return path;
        }
        /// <summary>
        /// 图片裁剪为圆形
        /// </summary>
        /// <param name="img">图片</param>
        /// <param name="rec">需要截取的矩形格式</param>
        /// <param name="size">生成图片的大小</param>
        /// <returns></returns>
        public static Image CutEllipse(Image img, Rectangle rec, Size size)
        {
            // A new bitmap starts fully transparent, so everything outside the ellipse stays
            // clear; the caller must dispose the returned image.
            Bitmap bitmap = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (TextureBrush brush = new TextureBrush(img, WrapMode.Clamp, rec))
            {
                // Scales the texture so rec covers the whole output; a 200x100 rec drawn into a
                // 100x100 size scales by 0.5 and 1.0, squashing it to fit. WrapMode.Clamp keeps
                // the texture from tiling beyond rec.
                brush.ScaleTransform((float)bitmap.Width / rec.Width, (float)bitmap.Height / rec.Height);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillEllipse(brush, new Rectangle(Point.Empty,size));
            }
            return bitmap;
        }
    }
}
