/*
 * Turns dynamically typed redlining objects into placements for a project, and decides whether a
 * redlining should be hidden. ConvertRedliningData picks a creator from the object's type string
 * and gathers what it returns into one list. Only text creation also receives the scale-considered
 * flag.
 */
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.Concurrent;
using Quadato.DorvaLix.Base;
using System.Net.NetworkInformation;

namespace Quadato.IxmeZo.StoreShareView
{
    partial class RedliningService
    {
        private bool shouldBeHidden(dynamic redlining)
        {
            // Hidden is the negation of the visible flag whenever that flag can be read as a bool.
            try
            {
                return !(bool)(redlining.visible);
            }
            catch (Exception)
            {
            }
            // Reached only when reading or casting the visible flag throws. "removed" or "done"
            // hides the redlining, while any other status, including null, leaves it shown.
            return (string)(redlining.status) == "removed" ||
                   (string)(redlining.status) == "done";
        }

        private List<Placement> ConvertRedliningData(dynamic rlObject, Project project, double dScale, bool bScaleConsidered)
        {
            List<Placement> placements = new List<Placement>() {};

            string sType = (string)rlObject.type;
            if (sType == "CadText")
            {
                placements.Add(CreateText(rlObject, project, dScale, bScaleConsidered));
            }
            else if (sType == "CadPolygon")
            {
                placements.Add(CreatePolygon(rlObject, project, dScale));
            }
            else if (sType == "CadSketch")
            {
                // A sketch can yield several placements, and each is added in order.
                var points = CreateSketch(rlObject, project, dScale);
                foreach (var p in points)
                {
                    placements.Add(p);
                }
            }
            else if (sType == "CadRectangle")
            {
                placements.Add(CreateRectangle(rlObject, project, dScale));
            }
            else if (sType == "CadLine")
            {
                placements.Add(CreateLine(rlObject, project, dScale));
            }
            else if (sType == "CadImage")
            {
                placements.Add(CreateImage(rlObject, project, dScale));
            }
            else
            {
                // Nothing is added to the list for an unsupported type.
                EplAssert ass = new EplAssert();
                ass.Assert(false, sType + " not supported!");
            }

            return placements;
        }
    }
}
