/*
 * Uploads each file named on the command line to the container given first, printing each upload's
 * result, then lists the container and reads every upload back through the single and batch
 * download methods, rebuilding blob names from the file names.
 */
using System;
using System.IO;
using System.Linq;

var conx = Environment.GetEnvironmentVariable("BLOB_CONNECTION") ?? "UseDevelopmentStorage=true";
// Remaining arguments are file paths, so files[i] pairs with args[i + 1].
var cont = args[0];
var files = args.Skip(1).Select(Path.GetFileName).ToList();
var storage = new BlobStorage.BlobStorage();
for (int i = 0; i < files.Count; i++)
{
    using var file = File.OpenRead(args[i + 1]);
    Console.WriteLine($"{files[i]} {storage.UploadFile(conx, cont, files[i], file)}");
}
foreach (var item in storage.GetListBlobs(conx, cont))
    Console.WriteLine($"{item.Name} {item.Properties.ContentLength}");
var names = files.Select(f => cont + "/XMLS/" + f).ToList();
foreach (var name in names)
{
    Console.WriteLine($"GetBlob {name} {(await storage.GetBlob(conx, cont, name)).Length}");
    Console.WriteLine($"GetBlob2 {name} {storage.GetBlob2(conx, cont, name).Length}");
}
foreach (var blob in (await storage.GetListBlobs(conx, cont, names)).list)
    Console.WriteLine($"GetListBlobs {blob.Name} {blob.Data.Length}");
