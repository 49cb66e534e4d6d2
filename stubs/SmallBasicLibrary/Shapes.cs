// Stands in for Microsoft Small Basic's library (Microsoft.SmallBasic.Library), which no
// registry serves: its shapes, drawn by GraphicsWindow above the drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Microsoft.SmallBasic.Library
{
    /// <summary>
    /// Keeps added ellipses and images in one list, names and changes them on the window's thread,
    /// and paints the visible ones, each turned about its centre.
    /// </summary>
    public static class Shapes
    {
        private sealed class Shape
        {
            public string Name;
            public Image Image;
            public Color Color;
            public float PenWidth, X, Y, Width, Height, Angle;
            public bool Visible = true;
        }

        // In the order they were added, which is the order they are drawn in.
        private static readonly List<Shape> shapes = new List<Shape>();

        public static Primitive AddEllipse(Primitive width, Primitive height)
        {
            return Add(new Shape { Color = GraphicsWindow.ColorOf(GraphicsWindow.BrushColor), PenWidth = (float)GraphicsWindow.PenWidth.Number, Width = (float)width.Number, Height = (float)height.Number }, "Ellipse");
        }

        public static Primitive AddImage(Primitive imageName)
        {
            // Only ImageList names work here; a file path or URL throws, though Small Basic's
            // AddImage takes those too.
            Image image = ImageList.Images[imageName.ToString()];
            return Add(new Shape { Image = image, Width = image.Width, Height = image.Height }, "Image");
        }

        private static Primitive Add(Shape shape, string kind)
        {
            GraphicsWindow.Run(() =>
            {
                shape.Name = kind + (shapes.Count + 1);
                shapes.Add(shape);
            });
            return shape.Name;
        }

        // Moves the shape's top-left corner to x, y.
        public static void Move(Primitive shapeName, Primitive x, Primitive y)
        {
            Change(shapeName, shape => { shape.X = (float)x.Number; shape.Y = (float)y.Number; });
        }

        public static void ShowShape(Primitive shapeName) { Change(shapeName, shape => shape.Visible = true); }
        public static void HideShape(Primitive shapeName) { Change(shapeName, shape => shape.Visible = false); }

        // Turns the shape to the angle in degrees, about its centre.
        public static void Rotate(Primitive shapeName, Primitive angle)
        {
            Change(shapeName, shape => shape.Angle = (float)angle.Number);
        }

        private static void Change(Primitive shapeName, Action<Shape> change)
        {
            GraphicsWindow.Run(() =>
            {
                foreach (Shape shape in shapes.Where(shape => shape.Name == shapeName.ToString()))
                {
                    change(shape);
                }
            });
        }

        internal static void Draw(Graphics graphics)
        {
            foreach (Shape shape in shapes.Where(shape => shape.Visible))
            {
                var state = graphics.Save();
                graphics.TranslateTransform(shape.X + shape.Width / 2, shape.Y + shape.Height / 2);
                graphics.RotateTransform(shape.Angle);
                var bounds = new RectangleF(-shape.Width / 2, -shape.Height / 2, shape.Width, shape.Height);
                if (shape.Image != null)
                {
                    graphics.DrawImage(shape.Image, bounds);
                }
                else
                {
                    // The outline is always black, whereas Small Basic uses
                    // GraphicsWindow.PenColor.
                    using (var brush = new SolidBrush(shape.Color))
                    using (var pen = new Pen(Color.Black, shape.PenWidth))
                    {
                        graphics.FillEllipse(brush, bounds);
                        graphics.DrawEllipse(pen, bounds);
                    }
                }
                graphics.Restore(state);
            }
        }
    }
}
