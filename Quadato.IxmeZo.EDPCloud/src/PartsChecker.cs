/*
 * Sets a Status on manifest items by checking whether each file already exists in the local data
 * folder with the same size and checksum. For a package's main part, it also checks whether the
 * part is in the parts database. CheckExistenceAndSetStatus opens the database through the
 * main-thread dispatcher and validates it, then checks each package's main part against the
 * database before checking the remaining items on disk. Checked items are gathered in a set that
 * lives as long as the instance, and that set is what the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quadato.DorvaLix.Base.Internal;
using Quadato.DorvaLix.MasterData;
using Quadato.IxmeZo.EDPCloud.Model;
using LorroVo.Utils;

namespace Quadato.IxmeZo.EDPCloud
{
  public class PartsChecker
  {
    /// <summary>
    /// Keeps an item that appears in several packages from being checked twice. It is never
    /// cleared, so a reused instance skips items it has already seen.
    /// </summary>
    private readonly HashSet<IItem> _checkedItems;

    public PartsChecker()
    {
      _checkedItems = new HashSet<IItem>();
    }

    public void SetPartsFilesStatus(IManifest manifest)
    {
      foreach (IPackage package in manifest.Packages)
      {
        foreach (IItem item in package.Items)
        {
          SetFileStatus(item);
        }
      }
    }

    private void SetFileStatus(IItem item)
    {
      var eplanDataDir = FilesHelper.GetQuadatoDataDirPath(item.Type, item.Locator);

      // Status starts as NotExist, rises to ExistNotEqual when the file exists, and reaches
      // ExistEqual only when both size and checksum match. The checksum is computed only when the
      // sizes agree.
      item.Status = Status.NotExist;

      if (System.IO.File.Exists(eplanDataDir))
      {
        item.Status = Status.ExistNotEqual;
        var file = new System.IO.FileInfo(eplanDataDir);
        if (file.Length.Equals(item.FileSize) &&
            ChecksumHelper.getSingleton().getChecksum(file).Equals(item.CheckSum))
        {
          item.Status = Status.ExistEqual;
        }
      }
    }

    internal IEnumerable<IItem> CheckExistenceAndSetStatus(Result result, IEnumerable<IPartPackage> packages)
    {
        MDPartsDatabase mdPartsDatabase = null;
        // All database work runs inside the dispatcher's Invoke. With no dispatcher, nothing runs
        // and an empty set is returned.
        EplanMainThreadDispatcher.GetMainThreadDispatcher()?.Invoke(() =>
        {
            try
            {
                mdPartsDatabase = new MDPartsManagement().OpenDatabase();

                CheckDatabase(result, mdPartsDatabase);
                if (result.IsNotValid)
                {
                    return;
                }

                foreach (var package in packages)
                {
                    var mainPartItem = TryToGetMainPart(package.Items);
                    if (mainPartItem != null)
                    {
                        CheckIfPartExistsInDb(mdPartsDatabase, package, mainPartItem);
                        _checkedItems.Add(mainPartItem);
                    }

                    foreach (var item in package.Items)
                    {
                        if (_checkedItems.Contains(item))
                        {
                            continue;
                        }

                        _checkedItems.Add(item);
                        SetFileStatus(item);
                        // if file is not main part and we have it in eplan data dir - file status should be taken with main part
                        if (item.Type == FileType.PartXml && item.Status == Status.ExistEqual && mainPartItem != null)
                        {
                            item.Status = mainPartItem.Status;
                        }
                    }
                }
            }
            finally
            {
                mdPartsDatabase?.Close();
            }
        });
        return _checkedItems;
    }

    private static void CheckDatabase(Result result, MDPartsDatabase mdPartsDatabase)
    {
      if (mdPartsDatabase == null || !mdPartsDatabase.IsOpen)
      {
        result.AddErrorMessage(Resources.IDS_ERR_CANNOT_OPEN_DATABASE, "");
        return;
      }

      if (mdPartsDatabase.IsReadOnly)
      {
        result.AddErrorMessage(Resources.IDS_ERR_READONLY_DATABASE, "");
      }
    }

    private void CheckIfPartExistsInDb(MDPartsDatabase mdPartsDatabase, IPartPackage package, IItem mainPartItem)
    {
      var mdPartsDatabaseItemPropertyList = new MDPartsDatabaseItemPropertyList
      {
        ARTICLE_PARTNR = package.PartNumber,
        ARTICLE_EDP_CHECKSUM = package.CheckSum
      };

      // A part matching both this number and this checksum means the database entry agrees, so the
      // status then depends on the file on disk. A part with this number but another checksum
      // gives ExistNotEqual, and no part at all gives NotExist.
      var mdParts = mdPartsDatabase.GetParts(mdPartsDatabaseItemPropertyList);
      if (mdParts.FirstOrDefault() != null)
      {
        SetFileStatus(mainPartItem);
      }
      else
      {
        var mdPart = mdPartsDatabase.GetPart(package.PartNumber);
        if (mdPart != null)
        {
          mainPartItem.Status = Status.ExistNotEqual;
        }
        else
        {
          mainPartItem.Status = Status.NotExist;
        }
      }
    }

    private IItem TryToGetMainPart(IEnumerable<IItem> packageItems)
    {
      // Only the first item flagged IsMainPart counts. When none is flagged this returns null, and
      // the package's items are then only checked on disk.
      var mainPartItem = packageItems.FirstOrDefault(p => p.IsMainPart);
      return mainPartItem;
    }
  }
}
