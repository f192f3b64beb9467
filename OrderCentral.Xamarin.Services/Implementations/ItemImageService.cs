/*
 * Keeps image files on the device in step with the image rows in the repository. On construction
 * it builds the image folder path and tries to create the folder. Save then writes or deletes one
 * file per image, depending on its Deleted flag, before it upserts the images that are kept. GetFullPath
 * supplies the file name for every read, write and delete. DeleteAll clears both the repository
 * and the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    public class ItemImageService : IItemImageService
	{
        private readonly IRepository<ItemImage, string> itemImageRepository;
        private readonly IFileSystem fileSystem;
        private readonly ISettingsService settingsService;
        private readonly ILogger logger = LogManager.ForContext<ItemImageService>();

        /// <summary>
        /// Recomputed every time InitializeDirectoryForImages runs, so it follows the current
        /// PersonalFolder setting.
        /// </summary>
        public string BasePathImages { get; set; }

        public ItemImageService(IRepository<ItemImage, string> itemImageRepository, IFileSystem fileSystem, ISettingsService settingsService)
        {
            this.itemImageRepository = itemImageRepository;
            this.fileSystem = fileSystem;
            this.settingsService = settingsService;
            InitializeDirectoryForImages();
        }

        void InitializeDirectoryForImages()
        {
            BasePathImages = settingsService.PersonalFolder + "/images";

            // A failure to create the folder is only logged, so construction never fails here;
            // later file writes would fail instead.
            try
            {
                fileSystem.CreateDirectory(BasePathImages);
                logger.LogInformation($"Image path set to '{BasePathImages}'");
            }
            catch (Exception ex)
            {
                logger.LogCritical($"Error creating image folder '{BasePathImages}'", ex);
            }
        }

        /// <summary>
        /// Leaves both ref arguments unchanged when the repository holds no images, so callers must
        /// preset them.
        /// </summary>
        public void GetLastImageData(ref string fromItemId, ref DateTime? lastUpdated)
        {
            var lastItem = itemImageRepository.All().OrderByDescending(i => i.UpdatedOnUtc).FirstOrDefault();
            if (lastItem != null)
            {
                fromItemId = lastItem.Id;
                lastUpdated = lastItem.UpdatedOnUtc;
            }
        }

        public async Task<RepositoryResult<int>> Save(IList<ItemImage> images)
        {
            try
            {
                // Rebuilds the base path before any GetFullPath call, so files land under the
                // current personal folder.
                InitializeDirectoryForImages();

                int errors = 0;
                foreach (ItemImage itemImage in images)
                {
                    itemImage.FullFilePath = GetFullPath(itemImage);

                    if (itemImage.Deleted)
                    {
                        // The delete result is ignored, so the repository row is removed even if
                        // the file stays behind.
                        await DeleteImageFile(itemImage);
                        itemImageRepository.Delete(itemImage);
                    }
                    else
                    {
                        if (!await WriteImageDataToFile(itemImage))
                        {
                            // Counts consecutive failures only, because a successful write resets
                            // the count. For example, four failures, one success, then four
                            // failures do not abort. On abort nothing is upserted, but rows
                            // removed earlier in the loop stay deleted.
                            if (++errors == 5)
                            {
                                return new RepositoryResult<int>("5 errors in a row occured when trying to write image files, aborting...");
                            }
                            continue;
                        }
                        errors = 0;
                    }
                }

                // Upserts every image not deleted above, including images whose file write failed.
                return new RepositoryResult<int>(itemImageRepository.InsertOrReplaceAll(images.Where(i => !i.Deleted)), UpsertAction.Update);
            }
            catch (Exception ex)
            {
                logger.LogError("Exception occured while saving images", ex);
                return new RepositoryResult<int>(ex.Message);
            }
        }

        async Task<bool> WriteImageDataToFile(ItemImage entity)
        {
            try
            {
                return await fileSystem.WriteBase64(GetFullPath(entity), entity.Data);
            }
            catch (Exception ex)
            {
                // An IOException is logged and rethrown, so it ends Save through its catch block.
                // Any other exception is swallowed and counts as a write error.
                if (ex is IOException)
                {
                    logger.LogError($"Could not write image to file for id {entity.Id}", ex);

                    throw;
                }
            }

            return false;
        }

        async Task<bool> DeleteImageFile(ItemImage entity)
        {
            try
            {
                logger.LogInformation($"Deleting image file '{entity.FullFilePath}'");
                return await fileSystem.Delete(entity.FullFilePath);
            } 
            catch (Exception ex)
            {
                logger.LogError($"Could not delete image with id '{entity.Id}' and path '{entity.FullFilePath}'", ex);
                return false;
            }
        }

        public String GetFullPath(ItemImage entity)
        {
            // For example, Id "42" and Name "photo.jpg" give BasePathImages + "/42.jpg". A Name
            // with no extension gives a path with no extension.
            return BasePathImages + "/" + entity.Id + Path.GetExtension(entity.Name);
        }

        public void DeleteAll()
        {
            itemImageRepository.DeleteAll();

            // delete any leftovers in the image folder
            if (Directory.Exists(BasePathImages))
            {
                DirectoryInfo imageInfo = new DirectoryInfo(BasePathImages);
                // Uses System.IO directly rather than the file system abstraction. Only files at
                // the top level are deleted; subfolders remain.
                foreach (FileInfo file in imageInfo.GetFiles())
                {
                    file.Delete();
                }
            }
        }
    }
}
