/*
 * Builds transient graphics objects from parsed redlining JSON and manages the media files that
 * images refer to. CreateMediaFile writes a file received as text into a per-project folder under
 * the temp path. CreateImage later points an image at that same path, because both resolve names
 * through GetTempFileName. That method also rejects names that would leave the project folder and
 * creates the folders on first use.
 */
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Eplan.Redlining;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.StoreShareView
{
    internal partial class RedliningService
    {
        private EplApi.DataModel.Graphics.Line CreateLine(dynamic rlObject, Project project, double dScale)
        {
            var line = new EplApi.DataModel.Graphics.Line();
            line.CreateTransient(project);
            // Coordinates are taken from pntStart and pntEnd unchanged; dScale is applied only to
            // the pen.
            line.StartPoint = new PointD((double)(rlObject.pntStart).x, (double)(rlObject.pntStart).y);
            line.EndPoint = new PointD((double)(rlObject.pntEnd).x, (double)(rlObject.pntEnd).y);
            // The pen is read into a local, adjusted by SetColorAndLineWidth, then assigned back
            // to the line.
            Pen pen = line.Pen;
            SetColorAndLineWidth(pen, rlObject, dScale);
            line.Pen = pen;
            return line;
        }

        private EplApi.DataModel.Graphics.Image CreateImage(dynamic rlObject, Project project, double dScale)
        {
            var imageName = GetTempFileName((string)rlObject.fileName, project.ProjectName);
            var image = new EplApi.DataModel.Graphics.Image();
            image.CreateTransient(project);
            var left = (double)rlObject.x;
            var top = (double)rlObject.y;
            var leftTop = new PointD(left, top);
            // Width and height are added to the top-left corner; x=10, y=20, width=30, height=40
            // gives corners (10,20) and (40,60).
            var rightBotton = new PointD(leftTop.X + (double)rlObject.width, leftTop.Y + (double)rlObject.height);
            image.SetArea(leftTop, rightBotton);
            image.DrawingOrder = 0;
            XClSRedliningWrapper.SetImageFileName(image, imageName);
            return image;
        }

        private bool CreateMediaFile(string fileName, string data, Project project)
        {
            var tempFileName = GetTempFileName(fileName, project.ProjectName);
            var fileExists = File.Exists(tempFileName);
            if (!fileExists && !string.IsNullOrEmpty(data))
            {
                List<byte> list = new List<byte>();
                // The data is decimal byte values separated by single spaces, so "1 2 255" becomes
                // three bytes; byte.Parse throws on an empty, non-numeric or out-of-range entry,
                // and then nothing is written.
                foreach (var strData in data.Split(' '))
                {
                    list.Add(byte.Parse(strData));
                }
                File.WriteAllBytes(tempFileName, list.ToArray());
                return true;
            }

            // An existing file is left untouched and false is returned, so the caller skips the
            // redraw.
            return false;
        }

        private string GetTempFileName(string fileName, string projectName)
        {
            var tempPath = Path.GetTempPath();
            // GetTempPath ends with a separator, so the folder name is appended directly.
            var viewPath = tempPath + "eview";
            var projectPath = viewPath + "\\" + projectName;
            var tempFilePath = Path.GetFullPath(projectPath + "\\" + fileName);
            // The trailing separator makes the prefix test match whole folder names: for project
            // P, the name ..\P2\f resolves into eview\P2 and fails because it does not start with
            // eview\P\.
            var projectFullPath = Path.GetFullPath(projectPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // The check runs before any folder is created, so a rejected name leaves the disk
            // unchanged.
            if (!tempFilePath.StartsWith(projectFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The file name must refer to a file inside the project folder.", nameof(fileName));
            }
            var tempDirExists = Directory.Exists(projectPath);
            if (!tempDirExists)
            {
                var dirExists = Directory.Exists(viewPath);
                if (!dirExists)
                {
                    Directory.CreateDirectory(viewPath);
                }
                Directory.CreateDirectory(projectPath);
            }

            return tempFilePath;
        }
    }
}
