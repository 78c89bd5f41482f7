/*
 * Rotates the selected elements on a slide by mouse drag around the dragged element's transform
 * origin. DragStarted finds the SlidePart parent and records each selected element's current
 * angle. DragDelta turns mouse movement into whole-degree steps applied to the selection.
 * DragCompleted reads the final angles into the same records and hands them to the slide. The
 * slide field also marks an active drag: while it is null, DragDelta and DragCompleted do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Growing.Authorware.Commands;
using Growing.Authorware.Elements;
using Growing.Authorware.Slides;

namespace Growing.Authorware.Controls
{
    public class RotateThumb :Thumb
    {
        #region Fields
        private Vector startVector;
        private Point centerPoint;
        private Point startPoint;
        private Element element;
        private SlidePart slide;
        /// <summary>
        /// Holds one record per selected element, filled with OldValue at drag start and NewValue
        /// at drag end, and replaced by a new list on each drag start.
        /// </summary>
        private List<ChangedArgsModel> args = new List<ChangedArgsModel>();
        #endregion

        public RotateThumb()
        {
            DragDelta += RotateThumb_DragDelta;
            DragStarted += RotateThumb_DragStarted;
            DragCompleted += RotateThumb_DragCompleted;
        }

        /// <summary>
        /// An element that still has no RotateTransform is recorded with angle 0, the same way
        /// DragStarted records it.
        /// </summary>
        private void RotateThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (slide!= null)
            {
                foreach (var item in args)
                {
                    RotateTransform rt =item.ChangedElement.RenderTransform as RotateTransform;
                    double angle = 0.0;
                    if (rt!=null)
                    {
                        angle = rt.Angle;
                    }
                    item.NewValue = angle;
                }
                slide.OnElementRotated(this,args);
            }
        }

        private void RotateThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            args = new List<ChangedArgsModel>();
            // Reset first, so an early return below leaves the other handlers inactive for this
            // drag.
            slide = null;
            element = this.DataContext as Element;

            //判断是否被锁定,只读,遮罩
            if (element == null || element.IsReadOnly || element.IsLocked || element.ShowMaskLayer)
            {
                return;
            }
            if (element != null)
            {
                // If the element's visual parent is not a SlidePart, slide stays null and the drag
                // is ignored.
                slide = VisualTreeHelper.GetParent(element) as SlidePart;
                if (slide != null)
                {
                    // The pivot in slide coordinates is the RenderTransformOrigin fraction times
                    // the actual size, translated to the slide. Example: a 200 by 100 element with
                    // origin (0.5,0.5) pivots at its local point (100,50).
                    centerPoint = element.TranslatePoint(new Point(element.ActualWidth * element.RenderTransformOrigin.X, element.ActualHeight * element.RenderTransformOrigin.Y), slide);
                    startPoint = Mouse.GetPosition(slide);
                    startVector = Point.Subtract(startPoint, centerPoint);
                    foreach (Element item in slide.SelectionService.CurrentSelection.OfType<Element>())
                    {
                        RotateTransform rt = item.RenderTransform as RotateTransform;
                        double angle = 0.0;
                        if (rt != null)
                        {
                            angle = rt.Angle;
                        }
                        ChangedArgsModel model = new ChangedArgsModel()
                        {
                            ChangedElement = item,
                            OldValue = angle
                        };
                        args.Add(model);
                    }
                }
            }
        }

        private void RotateThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (slide != null)
            {
                Point newPoint = Mouse.GetPosition(slide);
                Vector newVector = Point.Subtract(newPoint, centerPoint);
                // Vector.AngleBetween gives the signed angle in degrees from the previous mouse
                // vector to the current one. The start vector is then moved on, so each delta is
                // incremental.
                double angleDelta = Vector.AngleBetween(startVector, newVector);
                startPoint = newPoint;
                startVector = Point.Subtract(startPoint, centerPoint);
                //和单个元素比较
                foreach (Element item in slide.SelectionService.CurrentSelection.OfType<Element>().Where(item => item.ParentID == string.Empty))
                {
                    //旋转
                    if (!item.IsReadOnly && !item.IsLocked && !item.ShowMaskLayer)
                    {
                        // Only selected elements with an empty ParentID that are not read-only,
                        // locked or masked turn. One without a RotateTransform gets a new one at 0
                        // degrees, which replaces any other RenderTransform it had.
                        RotateTransform rt = item.RenderTransform as RotateTransform;
                        double angle = 0.0;
                        if (rt != null)
                        {
                            angle = rt.Angle;
                        }
                        else
                        {
                            rt = new RotateTransform(angle);
                            item.RenderTransform = rt;
                        }
                        // Each step is rounded to whole degrees before it is added. Example: a
                        // delta of 2.6 adds 3, and because the start vector moves on regardless,
                        // the remainder is not carried into the next step.
                        rt.Angle = angle + Math.Round(angleDelta, 0);
                        item.InvalidateMeasure();
                    }
                }
            }
        }
    }
}
