/*
 * Converts dynamic redlining objects into drawing graphics. CreateText builds a transient text
 * element from the object's size, value, position, angle and color. CreateSketch splits the
 * object's vertex list into strokes and hands each stroke to CreateCircle or CreatePolyline,
 * passing along the project and scale.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.HEServices;
using Quadato.DorvaLix.Scripting;
using Quadato.IxmeZo.ECloudSolutionsView;
using Quadato.IxmeZo.StoreShareView;
using System;
using System.Collections.Generic;

namespace Quadato.IxmeZo.StoreShareView
{
    partial class RedliningService
    {
        private Text CreateText(dynamic rlObject, Project project, double dScale, bool bScaleConsidered)
        {
            double size = (double)rlObject.size;
            // A raw size of 12.5 becomes (12.5 - 0.5) / 1.2 = 10.
            size = (size - 0.5) / (72.0 / 60.0);

            // Dividing only when the scale is positive and not exactly 1 skips zero and negative
            // scales, which avoids division by zero; a scale of 2 turns 10 into 5.
            if (bScaleConsidered == false && dScale > 0 && dScale.CompareTo(1.0) != 0)
            {
                size = size / dScale;
            }            
            Text text = new Text();
            string textvalue = (string)rlObject.value;
            if(string.IsNullOrEmpty(textvalue))
            {
                // A null or empty value falls back to a fixed label.
                textvalue = "Redlining";
            }
            text.CreateTransient(project, textvalue, size);

            text.Location = new Quadato.DorvaLix.Base.PointD((double)rlObject.x, (double)rlObject.y);
            // Converts degrees to radians, so 90 becomes π/2.
            text.Rotation = (double)rlObject.angle * Math.PI / 180.0;
            text.TextColorId = getColorId((string)rlObject.color);
            text.Justification = Text.JustificationType.TopLeft;
            
            return text;
        }

        private List<GraphicalPlacement> CreateSketch(dynamic rlObject, Project project, double dScale)
        {
            List<GraphicalPlacement> graphicParts = new List<GraphicalPlacement>();
            List<List<dynamic>> lines = new List<List<dynamic>>();
            List<dynamic> line = new List<dynamic>();
            // Null vertices separate strokes, so [a, b, null, c] yields [a, b] and [c]. Leading or
            // repeated nulls create no empty stroke.
            foreach (dynamic vertex in rlObject.vertexes)
            {
                if (vertex == null)
                {
                    if (line.Count > 0)
                    {
                        lines.Add(line);
                        line = new List<dynamic>();
                    }
                }
                else
                {
                    line.Add(vertex);
                }
            }
            // Adds the final stroke, which has no trailing null to close it.
            if (line.Count > 0)
            {
                lines.Add(line);
            }

            foreach(List<dynamic> oneLine in lines)
            {
                // A stroke with one vertex goes to CreateCircle; any longer stroke goes to
                // CreatePolyline.
                if(oneLine.Count == 1)
                {
                    graphicParts.Add(CreateCircle(rlObject, oneLine[0], project, dScale));
                }
                else
                {
                    graphicParts.Add(CreatePolyline(rlObject, oneLine, project, dScale));
                }
            }            

            return graphicParts;
        }
    }
}
