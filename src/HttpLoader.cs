/*
 * Downloads URLs one at a time, strictly in request order. AsyncRequest queues a task and starts
 * the loop only when the queue was empty. The loop runs each download on a worker thread and then
 * passes the callback a Message carrying "Status" and, on success, "Content". Init must run,
 * through the Singleton constructor, before the first request so that the queue exists.
 */
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

class HttpLoadTask
{
    public string Url { get; set; }
    public string RemoteMd5 { get; set; }
    public string SavePath { get; set; }
    public HttpLoadAction Callback { get; set; }
}

public class HttpLoader : Singleton<HttpLoader>
{
    private List<HttpLoadTask> taskList;
    private Dictionary<string, string> tableMd5Cache;

    private Message CreateMsg(string url)
    {
        return new Message(MsgType.HTTP_LOADER, this);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Init()
    {
        this.taskList = new List<HttpLoadTask>();
    }

    /// <summary>
    /// 异步读取接口
    /// </summary>
    public void AsyncRequest(string url, string remoteMd5, string savePath, HttpLoadAction callback = null)
    {
        // The head task stays in the list until its callback has run, so a non-empty list means a
        // loop is already running.
        bool needNotice = taskList.Count == 0;
        taskList.Add(new HttpLoadTask {Url = url, RemoteMd5 = remoteMd5, Callback = callback, SavePath = savePath});
        if (needNotice)
            _asyncLoadFromNet();
    }

    private async void _asyncLoadFromNet()
    {
        if (taskList.Count == 0)
            return;
        // Tasks are removed only after their callback, so the queue head is always the task in
        // flight.
        var task = taskList.First();
        Message msg = CreateMsg(task.Url);
        // Status starts as Ok, and _download overwrites it only on failure.
        msg.Add("Status", HttpLoaderCode.Ok);
        await Task.Run(() => _download(task, msg));
        task.Callback?.Invoke(msg);
        taskList.RemoveAt(0);

        // Continues with the next queued task; an empty list ends the loop.
        _asyncLoadFromNet();
    }

    static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();

    /// <summary>
    /// Runs on a worker thread. A failed download, a wrong md5 or a failed save only sets its code
    /// in msg; the file at SavePath is written whole (through a temporary file) or not at all.
    /// </summary>
    static void _download(HttpLoadTask task, Message msg)
    {
        byte[] content;
        try
        {
            content = client.GetByteArrayAsync(task.Url).GetAwaiter().GetResult();
        }
        catch (Exception)
        {
            msg["Status"] = HttpLoaderCode.NetError;
            return;
        }

        // An empty or null RemoteMd5 skips the check. Otherwise the uppercase hex digest is
        // compared ignoring case, so "0a..." matches "0A...".
        if (!string.IsNullOrEmpty(task.RemoteMd5) && !string.Equals(_mdContent(content), task.RemoteMd5, StringComparison.OrdinalIgnoreCase))
        {
            msg["Status"] = HttpLoaderCode.Md5Error;
            return;
        }

        // Content is set before saving, so a save failure still delivers the text alongside
        // SaveError.
        msg["Content"] = Encoding.UTF8.GetString(content);
        if (string.IsNullOrEmpty(task.SavePath))
            return;
        string tmp = task.SavePath + ".tmp";
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(task.SavePath)));
            File.WriteAllBytes(tmp, content);
            // The bytes go to "<SavePath>.tmp" first and are then moved over SavePath, replacing
            // any existing file.
            File.Move(tmp, task.SavePath, true);
        }
        catch (Exception)
        {
            if (File.Exists(tmp))
                File.Delete(tmp);
            msg["Status"] = HttpLoaderCode.SaveError;
        }
    }

    /// <summary>
    /// Reads bytes up to a zero byte, which is consumed and not included, and decodes them as
    /// UTF-8.
    /// </summary>
    static string _readUtf8String(BinaryReader br)
    {
        MemoryStream ms = new MemoryStream();
        while (true)
        {
            byte ch = br.ReadByte();
            if (ch == 0)
                break;
            ms.WriteByte(ch);
        }

        return Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length);
    }

    /// <summary>
    /// The 16 MD5 bytes are each written as two uppercase hex digits, giving 32 characters; byte
    /// 0x0A becomes "0A".
    /// </summary>
    static string _mdContent(byte[] content)
    {
        var md5 = System.Security.Cryptography.MD5.Create();
        byte[] myData = md5.ComputeHash(content);
        var ret = new StringBuilder();
        foreach (var oneByte in myData)
        {
            ret.Append(oneByte.ToString("X2"));
        }

        return ret.ToString();
    }

    static string _mdString(string str)
    {
        return _mdContent(Encoding.UTF8.GetBytes(str));
    }
}
