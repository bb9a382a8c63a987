/*
 * Downloads files over HTTP with BestHTTP in streamed chunks and writes each chunk to a temp file.
 * When resume is requested, it also keeps two side files so an interrupted download can continue
 * with a Range request. HttpDownLoad builds the request, and PreparePreDownLoad decides whether
 * the leftover temp file can be reused. The response callback appends data and finally hands the
 * whole file to onComplete. Active requests are tracked by URL so AbortDownLoad can cancel them.
 */
using BestHTTP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class DownLoadManager : IManager
{
    Dictionary<string, HTTPRequest> mDownLoading = new Dictionary<string, HTTPRequest>();
    private IDownLoadManagerLog downLoadLog;

    /// <summary>
    /// Holds the resume state shared by the request's callbacks: preValue is the byte count on
    /// disk, preBeginValue is that count when the request started, and tottleValue is the full file
    /// length.
    /// </summary>
    private class PreDownLoadInfo
    {
        public PreDownLoadInfo()
        {
            Clear();
        }
        public int preValue { get; set; }
        public int preBeginValue { get; set; }
        public int tottleValue { get; set; }
        public void Clear()
        {
            preValue = 0;
            preBeginValue = 0;
            tottleValue = 0;
        }
    }
    public static DownLoadManager Singleton
    {
        get
        {
            return ManagerCenter.Singleton.Get<DownLoadManager>();
        }
    }

    /// <summary>
    /// http下载
    /// </summary>
    public HTTPRequest HttpDownLoad(string url, Action<string, byte[]> onComplete, Action<string> onFiled, Action<long, long> onDownloadProgress, string fileMD5, bool bResume = false)
    {
        // The temp name comes from the URL, so downloads of the same URL share one temp file and
        // one pair of side files.
        string tmpFilePath = PathUtils.CombinePath(PathUtils.TempPath, PathUtils.GetFileNameFormURL(url, true));
        if (!bResume)
            FileUtils.FileDelete(tmpFilePath);

        string downloadedLenFilePath = StringUtils.LinkText(tmpFilePath, "DownloadedLen");
        string tottleLenFilePath = StringUtils.LinkText(tmpFilePath, "TottleLen");

        PreDownLoadInfo downLoadInfo = new PreDownLoadInfo();
        // hasPre becomes true only when the saved state passes PreparePreDownLoad. bResume on its
        // own still makes the callback write the side files, which seeds them for a later resume.
        bool hasPre = bResume;
        if (bResume)
        {
            hasPre = PreparePreDownLoad(tmpFilePath, downloadedLenFilePath, tottleLenFilePath, fileMD5, out downLoadInfo);
        }
        downLoadLog?.LogDownloadStarted(url);

        // With UseStreaming set, this callback runs once per batch of fragments;
        // IsStreamingFinished marks the last batch.
        var httpRequest = new HTTPRequest(new Uri(url, UriKind.Absolute), (req, resp) =>
        {
            //download status
            if (resp == null || resp.IsSuccess == false)
            {
                downLoadLog?.LogDownloadFail(url);

                if (onFiled != null)
                    onFiled(url);
            }
            else
            //download streaming file
            {
                var fragments = resp.GetStreamedFragments();
                using (FileStream fs = new FileStream(tmpFilePath, FileMode.Append))
                {
                    if (bResume)
                    {
                        //写总长度
                        if (!System.IO.File.Exists(tottleLenFilePath))
                        {
                            using (FileStream fs2 = new FileStream(tottleLenFilePath, FileMode.CreateNew))
                            {
                                string tmpTottleLen = resp.GetFirstHeaderValue("content-length");
                                string tmpTottleValue = StringUtils.LinkText(fileMD5, "\n", tmpTottleLen);
                                fs2.Position = 0;
                                byte[] tmpWrite = Encoding.UTF8.GetBytes(tmpTottleValue);
                                fs2.Write(tmpWrite, 0, tmpWrite.Length);
                                fs2.Close();
                                downLoadInfo.tottleValue = StringUtils.StringToInt(tmpTottleLen);
                            }
                        }
                        fs.Position = downLoadInfo.preValue;
                    }

                    //write data
                    if (fragments != null)
                    {
                        foreach (var frag in fragments)
                        {
                            fs.Write(frag, 0, frag.Length);
                        }
                        fs.Flush();
                    }


                    if (bResume)
                    {
                        using (FileStream fs2 = new FileStream(downloadedLenFilePath, FileMode.OpenOrCreate))
                        {
                            fs2.Position = 0;
                            byte[] tmpWrite = Encoding.UTF8.GetBytes(fs.Length.ToString());
                            fs2.Write(tmpWrite, 0, tmpWrite.Length);
                            // OpenOrCreate does not truncate, so without SetLength, writing "4096"
                            // over "65536" would leave "40966".
                            fs2.SetLength(tmpWrite.Length);
                            fs2.Close();
                            downLoadInfo.preValue = (int)fs.Length;
                        }
                    }
                }

                // On the last batch the whole temp file is read into memory and all three files
                // are deleted before onComplete gets the bytes.
                if (resp.IsStreamingFinished)
                {
                    byte[] completeBytes = null;
                    using (FileStream fs = new FileStream(tmpFilePath, FileMode.Open))
                    {
                        completeBytes = new byte[fs.Length];
                        fs.Read(completeBytes, 0, completeBytes.Length);
                        fs.Dispose();
                        fs.Close();
                    }
                    FileUtils.FileDelete(tmpFilePath);
                    FileUtils.FileDelete(downloadedLenFilePath);
                    FileUtils.FileDelete(tottleLenFilePath);

                    if (completeBytes != null)
                    {
                        if (onComplete != null)
                        {
                            downLoadLog?.LogDownloadComplete(url);
                            onComplete(url, completeBytes);
                        }
                    }
                    else
                    {
                        downLoadLog?.LogDownloadFail(url);
                        if (onFiled != null)
                        {
                            onFiled(url);
                        }
                    }
                }
            }

            // The URL stays tracked until this request ends: it fails or its last chunk arrives.
            if ((resp == null || resp.IsSuccess == false || resp.IsStreamingFinished) && mDownLoading.TryGetValue(url, out var tracked) && tracked == req)
            {
                // The check against req stops a late callback from an older request from removing
                // a newer request tracked under the same URL.
                mDownLoading.Remove(url);
            }
        });
        httpRequest.UseStreaming = true;
        httpRequest.StreamFragmentSize = 1024 * 64;

        httpRequest.OnProgress = (originalRequest, downloaded, downloadLength) =>
        {
            if (onDownloadProgress == null)
                return;

            // Resumed progress adds the bytes saved before this request to the bytes received now,
            // measured against the saved total. For example, 40000 saved plus 10000 received
            // reports 50000 of 100000.
            if (hasPre)
            {
                if (downLoadInfo.preBeginValue > 0 && downLoadInfo.tottleValue > 0)
                    onDownloadProgress(downLoadInfo.preBeginValue + downloaded, downLoadInfo.tottleValue);
            }
            else
            {
                onDownloadProgress(downloaded, downloadLength);
            }
        };

        if (hasPre)
        {
            // Asks the server for bytes from the saved length onward, so only the missing tail is
            // sent.
            httpRequest.SetRangeHeader(downLoadInfo.preValue);
        }

        httpRequest.Send();
        // If the URL is already tracked, the earlier request stays in the map, and this one cannot
        // be reached through AbortDownLoad.
        if (!mDownLoading.ContainsKey(url))
        {
            mDownLoading.Add(url, httpRequest);
        }
          
        return httpRequest;
    }
    /// <summary>
    /// 准备断点续传
    /// </summary>
    bool PreparePreDownLoad(string tmpFilePath, string downLoadedPath, string tottlePath, string fileMD5, out PreDownLoadInfo preInfo)
    {
        // Returns true only when the temp file exists, the length file's first line matches
        // fileMD5 ignoring case, and both stored numbers are above zero. In every other case it
        // deletes all three files and zeroes preInfo.
        preInfo = new PreDownLoadInfo();
        if (System.IO.File.Exists(tmpFilePath))
        {
            bool md5Matched = false;
            try
            {
                //read len file
                using (FileStream fs = new FileStream(tottlePath, FileMode.OpenOrCreate))
                {
                    fs.Position = 0;
                    StreamReader sr = new StreamReader(fs);

                    //MD5 check
                    md5Matched = sr.ReadLine().ToUpper() == fileMD5.ToUpper();
                    if (md5Matched)
                    {
                        string tottleLen = sr.ReadLine();

                        preInfo.tottleValue = string.IsNullOrEmpty(tottleLen) ? 0 : StringUtils.StringToInt(tottleLen);
                    }
                }//read downloaded length file
                if (md5Matched)
                {
                    using (FileStream fs = new FileStream(downLoadedPath, FileMode.OpenOrCreate))
                    {
                        fs.Position = 0;
                        StreamReader sr = new StreamReader(fs);
                        string content = sr.ReadToEnd();
                        preInfo.preValue = preInfo.preBeginValue = string.IsNullOrEmpty(content) ? 0 : StringUtils.StringToInt(content);
                    }
                }
            }
            catch (Exception)
            {
                md5Matched = false;
            }
            if (md5Matched && preInfo.preValue > 0 && preInfo.tottleValue > 0)
                return true;
        }

        FileUtils.FileDelete(downLoadedPath);
        FileUtils.FileDelete(tottlePath);
        FileUtils.FileDelete(tmpFilePath);
        preInfo.Clear();
        return false;
    }

    public void Clear()
    {
        // Forgets the tracked requests without aborting them.
        mDownLoading.Clear();
    }

    public bool AbortDownLoad(string url)
    {

        // Returns false for an untracked URL; otherwise it aborts the request and removes it from
        // the map.
        if (!mDownLoading.TryGetValue(url, out var value))
        {
            return false;
        }

        value.Abort();
        return mDownLoading.Remove(url);
    }

    #region IManager
    public DownLoadManager Init(IDownLoadManagerLog iLog)
    {
        downLoadLog = iLog;
        return this;
    }

    public void UnInit()
    {
    }
    #endregion
}
