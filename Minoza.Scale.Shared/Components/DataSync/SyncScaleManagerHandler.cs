/*
 * Replaces the scale's local database contents with data fetched from the telsafen client, in
 * a fixed order: labels with their items, departments, product groups, weighed articles and
 * promotions. Each table is emptied and refilled on one connection inside one transaction, with a
 * savepoint after each step. Only the final Commit makes the changes durable. Product images and
 * promotion files are downloaded from cloud storage into local app-data folders during the loops,
 * and these file writes happen outside the transaction. A static semaphore serialises runs, and
 * every step is recorded through WriteLog.
 */
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using SQLite;

namespace Minoza.Scale.Shared.Components.DataSync;

using MediatR;
using System.IO;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using Unit = MediatR.Unit;

/// <summary>
/// Handles the SyncScaleManager request and always returns Unit.Value, so a caller learns of a
/// failure only through an exception or the log file.
/// </summary>
public class SyncScaleManagerHandler : IRequestHandler<SyncScaleManager>
{
    private readonly ICloudStorageService                 _cloudStorageService;
    private readonly        IDbConnectionFactory          _dbConnectionFactory;
    private readonly        SettingsChangeService         _settingsChangeService;
    private readonly        IInternetService              _internetService;
    private readonly ITelsaFenClient _telsaFenClient;

    public SyncScaleManagerHandler(
        ICloudStorageService cloudStorageService,
       IDbConnectionFactory dbConnectionFactory,
        SettingsChangeService settingsChangeService,
        IInternetService internetService,
        ITelsaFenClient telsaFenClient)
    {
        _cloudStorageService  = cloudStorageService;
        _dbConnectionFactory  = dbConnectionFactory;
        _settingsChangeService = settingsChangeService;
        _internetService       = internetService;
        _telsaFenClient = telsaFenClient;
    }

    /// <summary>
    /// Static, so it is shared by every handler instance: a second sync waits here until the
    /// running one releases it in the finally block, which also runs on the offline early return.
    /// </summary>
    private static readonly SemaphoreSlim Locker = new(1);
    public async Task<Unit> Handle(SyncScaleManager request, CancellationToken cancellationToken)
    {
        // Acquired outside the try so that the finally block only releases a slot that was
        // actually taken.
        await Locker.WaitAsync();

        try
        {
            // When offline, nothing is fetched or deleted and the local data stays as it was.
            if (!_internetService.IsConnected())
            {
                return Unit.Value;
            }

            
            WriteLog("Start InitializeProducts");
            
            using var db = _dbConnectionFactory.GetLocalDb();

            // All deletes and inserts below share this transaction, so if an exception escapes
            // before Commit, none of the table replacements is committed, while files already
            // written to disk remain.
            db.BeginTransaction();
            // Each SaveTransactionPoint opens a savepoint whose returned name is discarded, so no
            // savepoint is rolled back to individually; the single Commit at the end ends them
            // all.
            db.SaveTransactionPoint();
            
            // Each entity type is fetched before its table is deleted, so a failing call throws
            // before that table is emptied.
            var labels = await _telsaFenClient.GetAllScaleLabelsAsync();
            WriteLog("Get labels from SO");
            db.DeleteAll<Data.Label>();
            db.DeleteAll<Data.LabelItem>();

            db.SaveTransactionPoint();

            WriteLog("Delete all labels and items from local db");

            foreach (var label in labels)
            {
                // Each item takes the label's ExternalId as its LabelId, the same value used as
                // the label's own Id, which is what links items to their label.
                var scaleLabel = new Data.Label()
                {
                    Id = label.ExternalId,
                    Description = label.Description,
                    Height = label.Height,
                    Width = label.Width,
                    Items = label.Items.Select(i => new LabelItem()
                    {
                        LabelId                  = label.ExternalId,
                        Condition                = i.Condition,
                        FontSize           = i.FontSize,
                        Height           = i.Height,
                        Content                  = i.Content,
                        Width                    = i.Width,
                        Description              = i.Description,
                        Font               = i.Font,
                        FontStyle          = i.FontStyle,
                        IsMainItem        = i.IsMainItem,
                        Left               = i.Left,
                        Top                = i.Top,
                        Type               = i.Type,
                        MaxChars           = i.MaxChars,
                        MaxRows            = i.MaxRows,
                        RowHeight          = i.RowHeight
                    }).ToList()
                };
                db.Insert(scaleLabel);
                // Items are inserted separately from the label row; the second argument runs the
                // batch as its own nested transaction inside the open one.
                db.InsertAll(scaleLabel.Items, true);
                WriteLog($"New label created {label.ExternalId}");
            }
            db.SaveTransactionPoint();

            var departments = await _telsaFenClient.GetAllScaleDepartmentsAsync();
            WriteLog("Get departments from SO");
            db.DeleteAll<Data.Department>();
            db.SaveTransactionPoint();
            
            WriteLog("Delete all departments from local db");

            foreach (var newDepartment in departments)
            {
                db.Insert(new Data.Department()
                {
                    Id           = newDepartment.ExternalId,
                    CustomerScreenType      = newDepartment.CustomerScreenType,
                    Name         = newDepartment.Description,
                });
                WriteLog($"New department created {newDepartment.ExternalId} - {newDepartment.Description}");
            }

            db.SaveTransactionPoint();

            var groups = await _telsaFenClient.GetAllScaleGroupsAsync();
            WriteLog("Get all groups from SO");
            db.DeleteAll<ProductGroup>();
            db.SaveTransactionPoint();
            WriteLog("Delete all groups from local db");
            
            foreach (var newGroup in groups)
            {
                db.Insert(new ProductGroup()
                {
                    Id                          = newGroup.ExternalId,
                    ExternalId                  = newGroup.ExternalId,
                    DepartmentId                = newGroup.DepartmentId,
                    Name                        = newGroup.Name,
                    Order                       = newGroup.Order,
                    IsSelfServiceGroup         = newGroup.IsSelfServiceGroup,
                });
                WriteLog($"New group created {newGroup.ExternalId} - {newGroup.Name}");
            }

            db.SaveTransactionPoint();

            // Weegschaal artikelen
            var articles = await _telsaFenClient.GetAllScaleArticlesAsync(DeviceType.scale);
            WriteLog("Get all weight articles from SO");
            db.DeleteAll<Data.Product>();
            db.SaveTransactionPoint();
            WriteLog("Delete all articles from local db");
            
            // Read back after the groups were inserted in this same transaction, so the lookup
            // sees the freshly synced groups rather than the old ones.
            var productGroups = db.Table<ProductGroup>().ToList();

            foreach (var article in articles)
            {
                // Linear search over the in-memory list, matching on the group Id, which was set
                // from the group's ExternalId; an article whose group is not among them is stored
                // without a group (ProductGroupId 0).
                var productGroup = productGroups.FirstOrDefault(i => i.Id == article.ProductGroupId);
                // DepartmentId falls back to 0 when the article has none; Unit compares against
                // the exact string "KG", so "KG" maps to kilogram while "kg" or any other value
                // maps to piece.
                db.Insert(new Data.Product()
                {
                    Id                          = article.ExternalId,
                    Name                        = article.Description,
                    Price                       = article.SellingPrice,
                    DepartmentId                = article.DepartmentId ?? 0,
                    IsActive                    = true,
                    ProductGroupId              = productGroup?.Id ?? 0,
                    ProductGroup                = productGroup,
                    PluCode                     = (int) article.Plu,
                    LabelId                     = article.ScaleLabelId,
                    Unit                        = article.Unit == "KG"
                        ? Minoza.Scale.Data.Unit.kilogram
                        : Minoza.Scale.Data.Unit.piece,
                    DaysOfExpiration            = article.DaysOfExpiration,
                    Allergens                   = article.Allergens,
                    AllergensTracks                   = article.AllergensTracks,
                    Ingredients                 = article.Ingredients,
                    ParentProductId             = article.ParentProductId,
                    ImagePath                   = article.ImagePath
                });
                
                WriteLog($"Create new artic {article.ExternalId} - {article.Description}");
                
                // Only articles with an image path trigger a download, and the product row has
                // already been inserted either way.
                if (!string.IsNullOrEmpty(article.ImagePath))
                {
                    // Any exception from the download, the folder check in MakeProductImagePath or
                    // the write is swallowed, so one bad image does not stop the loop and the row
                    // keeps its ImagePath.
                    try
                    {
                        var memoryStream = await _cloudStorageService.DownloadFileAsync("telsafen-scale-images", article.ImagePath);
                        // The object name in the bucket is also used as the file's relative path
                        // under the local images folder.
                        File.WriteAllBytes(MakeProductImagePath(article.ImagePath), memoryStream.ToArray());
                        WriteLog($"Download product image from GCS for article {article.Description}");
                    }
                    catch
                    {
                    }
                }
            }
            db.SaveTransactionPoint();

            var promotions = await _telsaFenClient.GetScalePromotionsAsync();
            WriteLog("Get all promotions from SO");

            db.DeleteAll<Data.ScalePromotion>();
            db.SaveTransactionPoint();
            WriteLog("Delete all promotions from local db");
            
            foreach (var promotion in promotions)
            {
                db.Insert(new Data.ScalePromotion()
                {
                    Id           = promotion.ExternalId,
                    FileName     = promotion.FileName,
                    DepartmentId = promotion.DepartmentId,
                });

                // As with images, a failed download or rejected path is ignored and the promotion
                // row stays inserted.
                try
                {
                    // The bucket object is keyed by department, e.g. department 3 and file
                    // promo.png give minoza/3/promo.png, and the local copy is kept by department
                    // too (3/promo.png), so two departments' files of the same name both stay.
                    string fileName = $"minoza/{promotion.DepartmentId}/{promotion.FileName}";
                    var memoryStream = await _cloudStorageService.DownloadFileAsync("telsafen-scale-promotions", fileName);
                    File.WriteAllBytes(MakePromotionsPath($"{promotion.DepartmentId}/{promotion.FileName}"), memoryStream.ToArray());
                    WriteLog($"New promotion created and downloaded {promotion.ExternalId} - {promotion.FileName}");
                }
                catch
                {
                    
                }
            }
            
            db.SaveTransactionPoint();

            WriteLog("Syc is done");
            
            // Only this Commit makes the deletions and inserts above permanent.
            db.Commit();
            db.Close();

            // Fires after Commit, so the screens reload the synced data.
            WriteLog("Trigger settings changed");
            _settingsChangeService.TriggerSettingsChange();
           
            return Unit.Value;
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            Locker.Release();
        }
    }
    
    /// <summary>
    /// Creates the promotions folder (and the file's subfolder) if needed and returns the file's
    /// path inside it, throwing IOException when the file name would resolve elsewhere.
    /// </summary>
    private static string MakePromotionsPath(string fileName)
    {
        string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        System.IO.Directory.CreateDirectory(appData + "/scale/promotions");
        var path = appData + "/scale/promotions/" + fileName;
        EnsureInsideFolder(appData + "/scale/promotions", path);
        System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        return path;
    }

    private static string MakeProductImagePath(string fileName)
    {
        string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // Only the minoza subfolder is created, so an ImagePath pointing into any other
        // subfolder needs that folder to exist already, or the write in Handle fails and is
        // swallowed there.
        System.IO.Directory.CreateDirectory(appData + "/scale/images/minoza");
        var path = appData + "/scale/images/" + fileName;
        EnsureInsideFolder(appData + "/scale/images", path);
        return path;
    }

    private static void EnsureInsideFolder(string baseDir, string path)
    {
        // The trailing separator stops a sibling such as .../promotions2/x from passing as inside
        // .../promotions. GetFullPath also resolves "..", so a name like ../x.txt becomes
        // .../scale/x.txt and is rejected.
        var root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        // Ordinal comparison is case-sensitive, so both paths must start from the same base
        // string, as they do in both callers.
        if (!Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal))
        {
            throw new IOException("File name leads outside of " + baseDir);
        }
    }
    
    /// <summary>
    /// Appends one timestamped line to a per-day file under C:\Logs, creating the folder and file
    /// as needed. Any failure is ignored so logging never interrupts the sync.
    /// </summary>
    public static void WriteLog(string strLog)
    {
        try
        {
            // The file name uses month-day-year, while each entry is stamped day-month-year with
            // hundredths of a second.
            var path = Path.Combine(SyncTelsaFenHandler.LogDirectory, $"Log-{DateTime.Today.ToString("MM-dd-yyyy")}.txt");

            var logFile = new FileInfo(path);
            var logDir  = new DirectoryInfo(logFile.DirectoryName!);
            if (!logDir.Exists)
            {
                logDir.Create();
            }

            using (var fileStream = new FileStream(path, FileMode.Append))
            {
                using (var writer = new StreamWriter(fileStream))
                {
                    writer.WriteLine($"{DateTime.Now:dd-MM-yyyy HH:mm:ss:ff} - {strLog}");
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }
}
