/*
 * Moves blobs between Azure Storage and in-memory streams, given a connection string and container
 * name on every call. Uploads go through the older Microsoft.Azure.Storage client, and listing and
 * downloads go through the newer Azure.Storage.Blobs client. No state is kept between calls, so
 * each method builds its own clients. Blob and BlobList carry batch download results.
 */
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using Azure.Storage;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using System.IO;
using System.Collections.Generic;

namespace BlobStorage
{
    public class BlobStorage
    {
        public bool UploadFile(string conx, string cont, string filename, Stream file)
        {
            bool uploaded = false;
            try
            {
                // Any parse, network or upload exception is caught below, so failure only shows as
                // a false return.
                CloudStorageAccount cloudStorageAccount = CloudStorageAccount.Parse(conx);
                CloudBlobClient cloudBlobClient = cloudStorageAccount.CreateCloudBlobClient();
                CloudBlobContainer cloudBlobContainer = cloudBlobClient.GetContainerReference(cont);
                cloudBlobContainer.CreateIfNotExists(BlobContainerPublicAccessType.Off, null, null);
                // The container name is repeated as a path prefix. For example, cont "docs" and
                // filename "a.xml" give the blob "docs/XMLS/a.xml" inside container "docs".
                CloudBlockBlob blockBlobReference = cloudBlobContainer.GetBlockBlobReference(cont + "/XMLS/" + filename);
                blockBlobReference.UploadFromStream(file, accessCondition: null, options: null, operationContext: null);
                uploaded = true;
            }
            catch(System.Exception)
            {
                
            }
            return uploaded;
        }

        public List<BlobItem> GetListBlobs(string conx, string cont)
        {
            var result = new List<BlobItem>();

            BlobContainerClient containerClient = new BlobContainerClient(conx, cont);

            // The pageable result fetches further pages while the loop runs, so every blob in the
            // container ends up in the list.
            var blobs = containerClient.GetBlobs();

            foreach (var item in blobs)
            {
                result.Add(item);
            }

            return result;
        }

        public async Task<MemoryStream> GetBlob(string conx, string cont, string name)
        {
            MemoryStream ms = new MemoryStream();

            BlobContainerClient containerClient = new BlobContainerClient(conx, cont);

            BlobClient blobClient = containerClient.GetBlobClient(name);

            BlobDownloadInfo download = await blobClient.DownloadAsync();

            // After the copy the stream's position sits at its end, so callers seek to zero before
            // reading.
            await download.Content.CopyToAsync(ms);

            return ms;
        }

        public MemoryStream GetBlob2(string conx, string cont, string name)
        {
            MemoryStream ms = new MemoryStream();

            BlobContainerClient containerClient = new BlobContainerClient(conx, cont);

            BlobClient blobClient = containerClient.GetBlobClient(name);

            BlobDownloadInfo download = blobClient.Download();
            // This is the blocking counterpart of GetBlob, and its returned stream is likewise
            // left positioned at its end.
            download.Content.CopyTo(ms);

            return ms;
        }

        public async Task<BlobList> GetListBlobs(string conx, string cont, List<string> names)
        {
            BlobList bl = new BlobList();
            bl.list = new List<Blob>();

            BlobContainerClient containerClient = new BlobContainerClient(conx, cont);

            // Names are downloaded one at a time in the given order, and a repeated name is
            // fetched again. If any download throws, the exception propagates and the blobs
            // gathered so far are not returned.
            foreach(string n in names)
            {
                BlobClient blobClient = containerClient.GetBlobClient(n);

                BlobDownloadInfo download = await blobClient.DownloadAsync();

                Blob b = new Blob();
                b.Name = n;
                b.Data = new MemoryStream();

                await download.Content.CopyToAsync(b.Data);

                bl.list.Add(b);
            }

            return bl;
        }
    }

    public class Blob
    {
        public MemoryStream Data { get; set; }
        public string Name { get; set; }
    }

    public class BlobList
    {
        public List<Blob> list { get; set; }
    }
}
