/*
 * Integration tests that run against the local storage emulator. Each test uploads text through
 * Upload, which asserts success and returns the expected container/XMLS/filename blob name. The
 * listing and download methods are then checked against those names and contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace BlobStorage.Tests
{
    public class BlobStorageTests
    {
        const string Conx = "UseDevelopmentStorage=true";
        readonly BlobStorage storage = new BlobStorage();
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own empty container. The
        /// leading letter and the lowercase hex GUID keep the name valid.
        /// </summary>
        readonly string cont = "t" + Guid.NewGuid().ToString("N");

        string Upload(string filename, string text)
        {
            Assert.True(storage.UploadFile(Conx, cont, filename, new MemoryStream(Encoding.UTF8.GetBytes(text))));
            return cont + "/XMLS/" + filename;
        }

        [Fact]
        public void UploadFileStoresBlobUnderXmls()
        {
            Upload("a.xml", "<a/>");
            Assert.Equal(new[] { cont + "/XMLS/a.xml" }, storage.GetListBlobs(Conx, cont).Select(b => b.Name));
        }

        [Fact]
        public void UploadFileReturnsFalseOnInvalidContainer()
        {
            // The uppercase letters and underscore make this an invalid container name, and
            // UploadFile is expected to report this as false rather than throw.
            Assert.False(storage.UploadFile(Conx, "Bad_Name", "a.xml", new MemoryStream(new byte[] { 1 })));
        }

        [Fact]
        public void GetListBlobsListsEachBlob()
        {
            var names = new[] { Upload("a.xml", "1"), Upload("b.xml", "22") };
            // Listing order is not relied on. Sorting works here because "a.xml" sorts before
            // "b.xml".
            Assert.Equal(names, storage.GetListBlobs(Conx, cont).Select(b => b.Name).OrderBy(n => n));
        }

        [Fact]
        public async Task GetBlobAndGetBlob2ReturnContent()
        {
            var name = Upload("a.xml", "<a>x</a>");
            Assert.Equal("<a>x</a>", Encoding.UTF8.GetString((await storage.GetBlob(Conx, cont, name)).ToArray()));
            Assert.Equal("<a>x</a>", Encoding.UTF8.GetString(storage.GetBlob2(Conx, cont, name).ToArray()));
        }

        [Fact]
        public async Task GetListBlobsByNamesDownloadsEachInOrder()
        {
            var names = new List<string> { Upload("b.xml", "bb"), Upload("a.xml", "a") };
            var list = (await storage.GetListBlobs(Conx, cont, names)).list;
            // The names are passed as b then a, so a matching result shows that the output follows
            // the input order rather than name order.
            Assert.Equal(names, list.Select(b => b.Name));
            Assert.Equal(new[] { "bb", "a" }, list.Select(b => Encoding.UTF8.GetString(b.Data.ToArray())));
        }
    }
}
