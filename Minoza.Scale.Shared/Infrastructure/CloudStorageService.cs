/*
 * Uploads, downloads and deletes storage objects addressed by bucket and object name through one
 * storage client per instance. The client is built on the first call of any method. It points at
 * the address in MINOZA_STORAGE_URL when that is set, and otherwise at Google Cloud Storage with
 * the machine's credentials.
 */
using System.IO;
using System.Threading.Tasks;
using Google.Cloud.Storage.V1;

namespace Minoza.Scale.Shared.Infrastructure
{
    public class CloudStorageService : ICloudStorageService
    {
        // Created on first use: StorageClient.Create() throws without cloud credentials.
        private readonly Lazy<StorageClient> lazyClient = new(CreateClient);
        private StorageClient storageClient => lazyClient.Value;

        /// <summary>
        /// Setting MINOZA_STORAGE_URL (e.g. http://127.0.0.1:5090/storage/v1/): another store with the same JSON API,
        /// reached without credentials. Without it: Google Cloud Storage with the machine's credentials.
        /// </summary>
        public const string StorageUrlVariable = "MINOZA_STORAGE_URL";

        /// <summary>
        /// An unset or empty variable gives the credentialed client; a set one gives an
        /// unauthenticated client on that base address.
        /// </summary>
        private static StorageClient CreateClient() =>
            Environment.GetEnvironmentVariable(StorageUrlVariable) is { Length: > 0 } baseUri
                ? new StorageClientBuilder { BaseUri = baseUri, UnauthenticatedAccess = true }.Build()
                : StorageClient.Create();
        
        public async Task<string> UploadFileAsync(Stream stream, string bucketName, string fileNameForStorage)
        {
            var cloudStorageObject = await this.storageClient
                .UploadObjectAsync(bucketName, fileNameForStorage, null, stream);

            // MediaLink is the object's download link as returned by the upload.
            return cloudStorageObject.MediaLink;
        }
        
        public async Task<MemoryStream> DownloadFileAsync(string bucketName, string fileNameForStorage)
        {
            var memoryStream = new MemoryStream();
            await this.storageClient.DownloadObjectAsync(bucketName, fileNameForStorage, memoryStream);
            // Rewound so callers read the object from its first byte; the caller owns and disposes
            // the returned stream.
            memoryStream.Position = 0;
            return memoryStream;
        }

        public async Task DeleteFileAsync(string bucketName, string fileNameForStorage)
        {
            await this.storageClient.DeleteObjectAsync(bucketName, fileNameForStorage);
        }
    }
}
