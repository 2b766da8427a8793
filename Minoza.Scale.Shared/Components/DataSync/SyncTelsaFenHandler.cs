/*
 * Refreshes the scale's local SQLite database from the back-office client in one pass. When
 * online, it wipes and reloads labels with their items, then departments, product groups, articles
 * and promotions, in that order and inside a single transaction that is committed at the end.
 * Articles and promotions also pull their images from cloud storage into folders under local
 * application data, and a path check refuses any file name that resolves outside its folder. A
 * static semaphore lets only one sync run at a time, and every step is appended to a daily text
 * log.
 */
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Unit = MediatR.Unit;

namespace Minoza.Scale.Shared.Components.DataSync
{
    public class SyncTelsaFenHandler : IRequestHandler<SyncTelsaFen>
    {
        /// <summary>
        /// Being static, the semaphore is shared by every handler instance in the process, and its
        /// count of 1 makes an overlapping sync request wait for the running one instead of
        /// interleaving deletes and inserts with it.
        /// </summary>
        private static readonly SemaphoreSlim Locker = new SemaphoreSlim(1);

        private readonly ICloudStorageService _cloudStorageService;
        private readonly IDbConnectionFactory _dbConnectionFactory;
        private readonly SettingsChangeService _settingsChangeService;
        private readonly IInternetService _internetService;
        private readonly ITelsaFenClient _telsaFenClient;

        public SyncTelsaFenHandler(ICloudStorageService cloudStorageService,
            IDbConnectionFactory dbConnectionFactory,
            SettingsChangeService settingsChangeService,
            IInternetService internetService,
            ITelsaFenClient telsaFenClient)
        {
            _cloudStorageService = cloudStorageService;
            _dbConnectionFactory = dbConnectionFactory;
            _settingsChangeService = settingsChangeService;
            _internetService = internetService;
            _telsaFenClient = telsaFenClient;
        }

        public async Task<Unit> Handle(SyncTelsaFen request, CancellationToken cancellationToken)
        {
            // The wait happens before the try, so the finally block's Release only runs once the
            // semaphore has actually been acquired.
            await Locker.WaitAsync();

            try
            {
                // When offline the method returns at once, and since nothing has been deleted yet,
                // the existing local data stays untouched.
                if (!_internetService.IsConnected())
                {
                    return Unit.Value;
                }

                WriteLog("Start InitializeProducts");
                using var con = _dbConnectionFactory.GetLocalDb();
                // All deletes and inserts below stay inside this transaction and only become
                // permanent at Commit; the savepoints mark the boundaries between stages.
                con.BeginTransaction();
                con.SaveTransactionPoint();

                // Each stage fetches its remote data before clearing the matching local table, so
                // a failing fetch throws before that table is emptied.
                var labelCollection = await _telsaFenClient.GetAllScaleLabelsAsync();
                WriteLog("Get labels from SO");
                con.DeleteAll<Label>();
                con.DeleteAll<LabelItem>();
                con.SaveTransactionPoint();
                WriteLog("Delete all labels and items from local db");

                foreach (var label in labelCollection)
                {
                    // Every label item takes the parent's ExternalId as LabelId, which links it to
                    // the label row whose Id is that same ExternalId.
                    var labelEntity = new Label
                    {
                        Id = label.ExternalId,
                        Description = label.Description,
                        Height = label.Height,
                        Width = label.Width,
                        Items = label.Items.Select(i => new LabelItem
                        {
                            LabelId = label.ExternalId,
                            Condition = i.Condition,
                            FontSize = i.FontSize,
                            Height = i.Height,
                            Content = i.Content,
                            Width = i.Width,
                            Description = i.Description,
                            Font = i.Font,
                            FontStyle = i.FontStyle,
                            IsMainItem = i.IsMainItem,
                            Left = i.Left,
                            Top = i.Top,
                            Type = i.Type,
                            MaxChars = i.MaxChars,
                            MaxRows = i.MaxRows,
                            RowHeight = i.RowHeight
                        }).ToList()
                    };

                    con.Insert(labelEntity);
                    // The items list is not stored by inserting the label, so it is inserted
                    // separately as one batch.
                    con.InsertAll(labelEntity.Items, true);
                    WriteLog($"New label created {label.ExternalId}");
                }


                con.SaveTransactionPoint();
                var departmentCollection = await _telsaFenClient.GetAllScaleDepartmentsAsync();
                WriteLog("Get departments from SO");

                con.DeleteAll<Department>();
                con.SaveTransactionPoint();
                WriteLog("Delete all departments from local db");

                foreach (var department in departmentCollection)
                {
                    var departmentEntity = new Department
                    {
                        Id = department.ExternalId,
                        CustomerScreenType = department.CustomerScreenType,
                        Name = department.Description,
                    };

                    con.Insert(departmentEntity);
                    WriteLog($"New department created {department.ExternalId} - {department.Description}");
                }

                con.SaveTransactionPoint();
                var groupCollection = await _telsaFenClient.GetAllScaleGroupsAsync();
                WriteLog("Get all groups from SO");

                con.DeleteAll<ProductGroup>();
                con.SaveTransactionPoint();
                WriteLog("Delete all groups from local db");

                foreach (var group in groupCollection)
                {
                    // Id and ExternalId both receive the remote ExternalId, which is what lets
                    // articles find their group by Id in the next stage.
                    var groupEntity = new ProductGroup
                    {
                        Id = group.ExternalId,
                        ExternalId = group.ExternalId,
                        DepartmentId = group.DepartmentId,
                        Name = group.Name,
                        Order = group.Order,
                        IsSelfServiceGroup = group.IsSelfServiceGroup,
                    };
                    con.Insert(groupEntity);
                    WriteLog($"New group created {group.ExternalId} - {group.Name}");
                }

                con.SaveTransactionPoint();
                var articleCollection = await _telsaFenClient.GetAllScaleArticlesAsync(DeviceType.Scale);
                WriteLog("Get all weight articles from SO");

                con.DeleteAll<Product>();
                con.SaveTransactionPoint();
                WriteLog("Delete all articles from local db");

                // This is read back after the group stage, so it holds exactly the groups just
                // inserted, and it is loaded into memory once instead of being queried for each
                // article.
                var localGroups = con.Table<ProductGroup>().ToList();
                foreach (var article in articleCollection)
                {
                    // The match is on Id, which holds the remote group ExternalId; an article whose
                    // group is not among them is stored without a group (ProductGroupId 0).
                    var articleGroup = localGroups.FirstOrDefault(i => i.Id == article.ProductGroupId);
                    // A missing DepartmentId is stored as 0. Unit becomes KG only for the exact,
                    // case-sensitive string "KG", so "kg", null or any other value maps to PCS.
                    // Every synced product is marked active.
                    con.Insert(new Product
                    {
                        Id = article.ExternalId,
                        Name = article.Description,
                        Price = article.SellingPrice,
                        DepartmentId = article.DepartmentId ?? 0,
                        IsActive = true,
                        ProductGroupId = articleGroup?.Id ?? 0,
                        ProductGroup = articleGroup,
                        PluCode = (int)article.Plu,
                        LabelId = article.ScaleLabelId,
                        Unit = article.Unit == "KG" ? Minoza.Scale.Data.Unit.KG : Minoza.Scale.Data.Unit.PCS,
                        DaysOfExpiration = article.DaysOfExpiration,
                        Allergens = article.Allergens,
                        AllergensTracks = article.AllergensTracks,
                        Ingredients = article.Ingredients,
                        ParentProductId = article.ParentProductId,
                        ImagePath = article.ImagePath,
                    });

                    WriteLog($"Create new artic {article.ExternalId} - {article.Description}");
                    // The product row is already inserted, so a failed download or file write
                    // skips only the image and the article stays in the database; continue moves
                    // on to the next article.
                    try
                    {
                        if (!string.IsNullOrEmpty(article.ImagePath))
                        {
                            // The bucket name is fixed, and the article's ImagePath serves both as
                            // the object name and as the relative local path.
                            var image = await _cloudStorageService.DownloadFileAsync("telsafen-scale-images", article.ImagePath);
                            System.IO.File.WriteAllBytes(MakeProductImagePath(article.ImagePath), image.ToArray());
                            WriteLog($"Download product image from GCS for article {article.Description}");
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }

                con.SaveTransactionPoint();
                var promotions = await _telsaFenClient.GetScalePromotionsAsync();
                WriteLog("Get all promotions from SO");

                con.DeleteAll<ScalePromotion>();
                con.SaveTransactionPoint();
                WriteLog("Delete all promotions from local db");

                foreach (var promotion in promotions)
                {
                    try
                    {
                        // The row is inserted before the download inside the same try, so a
                        // promotion whose file can't be fetched or written keeps its row, and a
                        // failure in either step moves on to the next promotion.
                        con.Insert(new ScalePromotion
                        {
                            Id = promotion.ExternalId,
                            FileName = promotion.FileName,
                            DepartmentId = promotion.DepartmentId
                        });

                        // Remote objects are grouped by department, so department 3 with file
                        // promo.png gives minoza/3/promo.png, and the local copy is grouped by
                        // department too (3/promo.png in the promotions folder).
                        var fullFileName = $"minoza/{promotion.DepartmentId}/{promotion.FileName}";
                        var image = await _cloudStorageService.DownloadFileAsync("telsafen-scale-promotions", fullFileName);
                        System.IO.File.WriteAllBytes(MakePromotionsPath($"{promotion.DepartmentId}/{promotion.FileName}"), image.ToArray());
                        WriteLog($"New promotion created and downloaded {promotion.ExternalId} - {promotion.FileName}");
                    }
                    catch
                    {
                        continue;
                    }
                }

                con.SaveTransactionPoint();
                WriteLog("Syc is done");
                // Commit makes every stage permanent together.
                con.Commit();
                con.Close();

                // Listeners are notified after Commit, so the screens reload the synced data.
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
        /// Builds the local promotion file path after creating the folder, and throws when the name
        /// escapes it; the file's subfolder is created too. For example, 3/promo.png gives
        /// {LocalApplicationData}/scale/promotions/3/promo.png.
        /// </summary>
        private static string MakePromotionsPath(string fileName)
        {
            string directory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(directory + "/scale/promotions");
            string path = directory + "/scale/promotions/" + fileName;
            EnsureInsideDirectory(directory + "/scale/promotions", path);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            return path;
        }

        /// <summary>
        /// Only images/minoza is created, but fileName is joined onto images/, so an ImagePath
        /// like minoza/apple.png lands in the created folder; the containment check is against
        /// images/ rather than the minoza subfolder.
        /// </summary>
        private static string MakeProductImagePath(string fileName)
        {
            string directory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(directory + "/scale/images/minoza");
            string path = directory + "/scale/images/" + fileName;
            EnsureInsideDirectory(directory + "/scale/images", path);
            return path;
        }

        /// <summary>
        /// Throws when path resolves outside baseDirectory. GetFullPath collapses . and ..
        /// segments, so a name like ../x.png resolves to the parent folder and fails. The separator
        /// appended to the base keeps a sibling such as promotions2 from passing as a prefix match,
        /// and the ordinal comparison is case-sensitive.
        /// </summary>
        private static void EnsureInsideDirectory(string baseDirectory, string path)
        {
            string basePath = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(basePath, StringComparison.Ordinal))
            {
                throw new InvalidOperationException($"File path '{path}' is outside of '{baseDirectory}'.");
            }
        }


        /// <summary>Setting MINOZA_LOG_DIR: the folder of the daily sync logs.</summary>
        internal static string LogDirectory =>
            Environment.GetEnvironmentVariable("MINOZA_LOG_DIR") is { Length: > 0 } dir ? dir : @"C:\Logs";

        /// <summary>
        /// Appends one timestamped line to a per-day file named with the MM-dd-yyyy date, creating
        /// the folder when it is missing; any error is swallowed, so logging can never abort a
        /// sync.
        /// </summary>
        public static void WriteLog(string strLog)
        {
            try
            {
                string date = DateTime.Today.ToString("MM-dd-yyyy");
                string path = Path.Combine(LogDirectory, "Log-" + date + ".txt");

                FileInfo fileInfo = new FileInfo(path);
                DirectoryInfo newDirectoryInfo = new DirectoryInfo(fileInfo.DirectoryName);
                if (!newDirectoryInfo.Exists)
                {
                    newDirectoryInfo.Create();
                }

                // FileMode.Append creates the file when it is absent and otherwise writes at its
                // end.
                using (FileStream stream = new FileStream(path, FileMode.Append))
                {
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        sw.WriteLine($"{DateTime.Now:dd-MM-yyyy HH:mm:ss:ff} - {strLog}");
                    }
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
