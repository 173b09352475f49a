/*
 * Downloads a single file over HTTP into a temporary path, with optional proxy and proxy
 * credentials, resuming through byte-range requests when a transfer breaks off. DownLoad and
 * FullUriDownLoad share one pattern. They create the target folder, delete any stale temporary
 * file, then loop: build a request, read the response in 1024-byte chunks, append them to the
 * file, and reconnect from the current offset when the stream ends early. Errors are counted and
 * retried after short pauses, or raised as Retry/Cancel dialogs unless HideErrors is set. Progress
 * reaches callers through OnProgress and the static LoadingCounter, and callers can stop a
 * transfer through interruptDownloading.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Windows.Forms;

namespace AutomaticUpdateAgent
{
    /// <summary>
    /// Holds proxy settings and cancellation and error-display switches as instance state, so one
    /// configured instance can be reused for many downloads. The error and byte counters are static
    /// and shared by every instance.
    /// </summary>
    public class FileDownloader
    {
        /// <summary>
        /// Size of the read buffer and of each chunk written to disk. A 10,000-byte file is
        /// therefore written in nine full chunks and one 784-byte chunk.
        /// </summary>
        private const int REQUEST_SIZE = 1024;

        /// <summary>
        /// Counts read or write failures across all downloads and all instances. It is incremented
        /// in DownLoad's inner catch, and nothing in this class resets it, so errors build up over
        /// a whole update session.
        /// </summary>
        public static Int32 tryingCount = 0;                //счетчик общего количества ошибок, 
        /// <summary>
        /// Once tryingCount reaches this value, each further failure in DownLoad asks the user
        /// whether to retry instead of retrying silently after a pause.
        /// </summary>
        public static Int32 tryingMax = 500;               //максимальное кол-во общих ошибок
        /// <summary>
        /// Only DownLoad adds bytes here, after each chunk is written. FullUriDownLoad leaves it
        /// untouched.
        /// </summary>
        public static Int32 LoadingCounter = 0;            //счетчик суммарного кол-ва загруженных данных

        /// <summary>
        /// When true, failures in both download methods return false at once, with no retries and
        /// no dialogs.
        /// </summary>
        public bool HideErrors = false;                     //необходимо ли скрывать сообщения об ошибках

        /// <summary>
        /// Checked before every chunk is read, so a transfer stops within one 1024-byte read of
        /// being flagged. The partly written temporary file is left on disk.
        /// </summary>
        public bool interruptDownloading = false;           //выключатель, необходимо ли прерывать загрузку файлов

        private string FProxyAddress = "";
        private string FProxyPort = "";
        private string FProxyUser = "";
        private string FProxyPassword = "";
        private bool FProxyEnabled = false;                 //включен ли порокси
        private bool FProxyAuthorEnabled = false;           //включена ли авторизация порокси
        /// <summary>
        /// DownLoad and FullUriDownLoad invoke it with the byte count of each chunk just written.
        /// client_DownloadProgressChanged passes the running total received instead.
        /// </summary>
        public ProgressDelegate OnProgress = null;          //событие, вызываемое при добавлении загруженных данных

        /// <summary>
        /// Set to true only by client_DownloadFileCompleted.
        /// </summary>
        private bool fileDownloaded;
        /// <summary>
        /// Receives the cumulative BytesReceived value from client_DownloadProgressChanged.
        /// </summary>
        private long downloadedData;

        public FileDownloader()
        {
        }
        //адрес порокси
        public string ProxyAddress
        {
            get
            {
                return FProxyAddress;
            }
            set
            {
                FProxyAddress = value;
            }
        }
        //порт порокси
        public string ProxyPort
        {
            get
            {
                return FProxyPort;
            }
            set
            {
                FProxyPort = value;
            }
        }
        //адрес с портом порокси
        private string GetProxyAddress
        {
            get
            {
                // Returns an empty string only when either part is null. DownLoad and
                // FullUriDownLoad treat that empty result as the signal to use the system default
                // proxy.
                if (FProxyAddress == null || FProxyPort == null)
                    return "";
                return FProxyAddress + ":" + FProxyPort;
            }
        }
        //данные для авторизации
        private ICredentials GetCredentials
        {
            get
            {
                // Credentials are produced only when proxy authorization is switched on and both
                // user and password are non-null. Otherwise null is returned and the proxy keeps
                // whatever credentials it already has.
                if (FProxyAuthorEnabled && FProxyUser != null && FProxyPassword != null)
                {
                    return new NetworkCredential(FProxyUser, FProxyPassword);
                }
                return null;
            }
        }
        //имя пользователя порокси
        public string ProxyUser
        {
            get
            {
                return FProxyUser;
            }
            set
            {
                FProxyUser = value;
            }
        }
        //пароль порокси
        public string ProxyPassword
        {
            get
            {
                return FProxyPassword;
            }
            set
            {
                FProxyPassword = value;
            }
        }
        //включен ли порокси
        public bool ProxyEnabled
        {
            get
            {
                return FProxyEnabled;
            }
            set
            {
                FProxyEnabled = value;
            }
        }
        //включена ли авторизация порокси
        public bool ProxyAuthorEnabled
        {
            get
            {
                return FProxyAuthorEnabled;
            }
            set
            {
                FProxyAuthorEnabled = value;
            }
        }

        #region обработка событий по окончании загрузки и обновлении процесса загрузки
        /// <summary>
        /// Matches the WebClient completion event signature and only raises the flag.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            fileDownloaded = true;
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Stores the cumulative byte count from the event and forwards that same total to
            // OnProgress.
            downloadedData = e.BytesReceived;
            if (OnProgress != null)
                OnProgress(downloadedData);
        }
        #endregion

        /// <summary>
        /// The URL is path followed by fileName, and the bytes go to tmpFileName. Returns true only
        /// after the whole body has been read, flushed and closed. When withoutTrying is true, any
        /// failure while connecting returns false straight away, before anything is logged.
        /// </summary>
        public bool DownLoad(string path, string fileName, string tmpFileName, bool withoutTrying)//сама функция загрузки файла
        {
            // Counts failures to connect in this call only. It allows 19 silent retries, 300 ms
            // apart, before the user is asked.
            Int32 startTryingCount = 0;             //количество подстоятельных ошибок подключения в текущем цикле
            FileStream WriteStream = null;          //поток, в которой мы записываем информацию
            Stream ReadStream = null;               //поток, из которого мы считываем информацию

            // Total expected length: the server's ContentLength plus whatever was already
            // downloaded before a ranged request.
            Int64 FileSize = 0;                     //общий размер файла для скачивания 
            HttpWebRequest Req = null;              //объект с информацией о запросе 
            HttpWebResponse Res = null;             //объект с информацией о ответе
            Byte[] data = new Byte[REQUEST_SIZE];   //буфер для чтения данных
            Int32 size = 0;                         //количество считанных байтов
            // Offset already written to tmpFileName. It chooses between Create and Append mode and
            // sets the Range start on every reconnect.
            Int64 DownloadedSize = 0;               //количество скачанных байтов
            // Failures here are swallowed. If the folder still does not exist, the later
            // FileStream constructor throws and the inner catch handles it.
            try//создаем папки при их отсутствии
            {
                string folderName = Path.GetDirectoryName(tmpFileName);
                if (!Directory.Exists(folderName))
                    Directory.CreateDirectory(folderName);
            }
            catch (Exception e)
            {

            }
            // Убираем в случае наличия уже созданный и неиспользуемый временный файл
            try
            {
                // The ReadOnly attribute is cleared first so that File.Delete does not fail on a
                // protected leftover. Any error is ignored, and the later Create mode overwrites
                // the file anyway.
                if (File.Exists(tmpFileName))
                {
                    File.SetAttributes(tmpFileName, FileAttributes.Normal);
                    File.Delete(tmpFileName);
                }
            }
            catch (Exception e)
            {

            }
            // The finally below closes every stream and response on every return path inside this
            // block.
            try
            {

                // Outer loop: each pass opens a new connection. Passes repeat after connection
                // failures, and after the inner loop breaks out because of read or write errors.
                while (true)
                {
                    try
                    {
                        // Создаем запрос на получение файла. Создаем объект Request и присваиваем
                        // ему адрес файла.
                        Req = (HttpWebRequest)WebRequest.Create(path + fileName);
                        // Увеличиваем таймаут, что бы не прошел вылет по таймауту в случае сильного лага
                        // или низкой скорости передачи.
                        Req.Timeout = 50000;
                        // Оключаем "кипятивность" соединения.
                        Req.KeepAlive = false;

                        // On a reconnect after a failed read, asks only for the bytes not yet
                        // written. The offset is cast to Int32 for AddRange.
                        if (DownloadedSize > 0)
                            Req.AddRange((Int32)DownloadedSize);

                        //выставляем настройки порокси
                        if (FProxyEnabled)
                        {
                            // Дабавляем в запрос информацию о порокси-сервере
                            string proxyAdress = GetProxyAddress;
                            // An empty proxy string means no address was usable, so the system
                            // default proxy is used. With the proxy switch off, Proxy is set to
                            // null, which forces a direct connection.
                            if (proxyAdress != "")
                                Req.Proxy = new WebProxy(proxyAdress);
                            else
                                Req.Proxy = WebProxy.GetDefaultProxy();
                            // Добавляем в запрос данные для авторизации
                            ICredentials Cred = GetCredentials;
                            // Credentials are attached to whichever proxy was chosen, including
                            // the default one.
                            if (Cred != null)
                                Req.Proxy.Credentials = Cred;
                        }
                        else
                            Req.Proxy = null;

                        // Закрываем предыдущие соединения, если такие есть.
                        try
                        {
                            // Disposes the stream and response from an earlier pass before the new
                            // request is sent. Errors from closing them are ignored.
                            if (ReadStream != null)
                            {
                                ReadStream.Close();
                                ReadStream.Dispose();
                                ReadStream = null;
                            }
                            if (Res != null)
                            {
                                Res.Close();
                                Res = null;
                            }
                        }
                        catch
                        {

                        }

                        // Получаем ответ на наш запрос.
                        Res = (HttpWebResponse)Req.GetResponse();
                        // Получаем размер запрашиваемого файла. Если файла нет, то получаем
                        // в качестве значения -1
                        ReadStream = Res.GetResponseStream();
                        // ContentLength is -1 when the server gives no length. Here that case is
                        // thrown as a "not exist" error, so it goes through the same
                        // retry-and-dialog path as a failed connection.
                        FileSize = Res.ContentLength;
                        if (FileSize == -1)
                        {
                            if (Res != null)
                                Res.Close();
                            if (ReadStream != null)
                                ReadStream.Close();
                            throw new Exception("File not exist on server: " + path + fileName);
                        }
                        // На запрос с диапазоном приходит только остаток файла
                        FileSize += DownloadedSize;
                    }
                    catch (Exception e)
                    {
                        // withoutTrying makes the caller take responsibility for retries, so
                        // nothing is logged or shown.
                        if (withoutTrying)
                            return false;
                        UpdateManager.Log("Error message1: " + e.Message);
                        // A thread abort or HideErrors skips every retry and returns false.
                        if (!(e is System.Threading.ThreadAbortException) && !HideErrors)
                        {
                            startTryingCount++;
                            // Attempts 1 to 19 sleep 300 ms and reconnect. On the 20th the dialog
                            // appears, and choosing Retry resets the counter, which grants another
                            // 19 silent attempts.
                            if (startTryingCount < 20)
                            {
                                System.Threading.Thread.Sleep(300);
                                UpdateManager.Log("Start downloading error: " + startTryingCount);
                                continue;
                            }
                            UpdateManager.Log("Too much errors during files downloading: " + startTryingCount);

                            DialogResult res = MessageBox.Show(e.Message + "\n" + Resources.getResource("tryAgain"), Resources.getResource("errorOccuredDuring") + " " + fileName, MessageBoxButtons.RetryCancel);
                            if (res != DialogResult.Retry)
                                return false;
                            startTryingCount = 0;
                            continue;
                        }
                        UpdateManager.Log("Thread abort exception or HideError. Skip trying...");
                        return false;
                    }

                    // Inner loop: retries disk-side failures against the same connection through
                    // continue, or drops back to the outer loop through break so a new ranged
                    // request is made.
                    while (true)
                    {
                        try
                        {
                            // The file is reopened only after a catch has closed it. Append mode
                            // keeps the bytes written before a reconnect.
                            if (WriteStream == null)
                                WriteStream = new FileStream(tmpFileName, DownloadedSize == 0 ? FileMode.Create : FileMode.Append);

                            do
                            {
                                // Если закончили работу (всё закончлось или отменили загрузку), то
                                // прерываем процесс
                                if (interruptDownloading)
                                    return false;
                                // Читаем данные из входного потока.
                                size = ReadStream.Read(data, 0, REQUEST_SIZE);

                                // A zero-byte read before FileSize is reached means the connection
                                // ended early. A fresh request resumes from DownloadedSize instead
                                // of returning with a short file.
                                if (size == 0 && DownloadedSize < FileSize)
                                {
                                    UpdateManager.Log("Downloading file " + fileName + " ended unexpectedly. Try again...");
                                    ReadStream.Close();

                                    Req = (HttpWebRequest)WebRequest.Create(path + fileName);
                                    // Starts the range at the current offset. FileSize is not
                                    // recomputed here, because it already holds the full length.
                                    Req.AddRange((Int32)DownloadedSize);
                                    Req.Timeout = 50000;
                                    Req.KeepAlive = false;
                                    if (FProxyEnabled)
                                    {
                                        string proxyAdress = GetProxyAddress;
                                        if (proxyAdress != "")
                                            Req.Proxy = new WebProxy(proxyAdress);
                                        else
                                            Req.Proxy = WebProxy.GetDefaultProxy();
                                        ICredentials Cred = GetCredentials;
                                        if (Cred != null)
                                            Req.Proxy.Credentials = Cred;
                                    }
                                    else
                                        Req.Proxy = null;

                                    // Закрываем предыдущие соединения, если такие есть.
                                    try
                                    {
                                        if (ReadStream != null)
                                        {
                                            ReadStream.Close();
                                            ReadStream.Dispose();
                                            ReadStream = null;
                                        }
                                        if (Res != null)
                                        {
                                            Res.Close();
                                            Res = null;
                                        }
                                    }
                                    catch
                                    {

                                    }

                                    Res = (HttpWebResponse)Req.GetResponse();
                                    ReadStream = Res.GetResponseStream();
                                    // Forces one more pass of the do-while so the new stream is
                                    // read. Nothing is written on this pass, because the write
                                    // happens only in the else branch.
                                    size = 1;
                                }
                                else
                                {
                                    // Записываем файл. Таким образом мы пропускаем файл через свой пк
                                    // При этом процессор испытывает дополнительную нагрузку.
                                    WriteStream.Write(data, 0, size);

                                    // DownloadedSize drives the completion test and the resume
                                    // offset. LoadingCounter is the static total across all files.
                                    DownloadedSize += size;
                                    LoadingCounter += size;
                                    if (OnProgress != null)
                                        OnProgress(size);

                                }
                            }
                            // Пока не будет считан весь файл
                            while (size > 0);
                            // Закрываем потоки.
                            ReadStream.Close();
                            // Flushes and closes the file before returning true, so callers can
                            // move or open it straight away.
                            WriteStream.Flush();
                            WriteStream.Close();
                            WriteStream = null;
                            return true;
                        }
                        catch (UnauthorizedAccessException e)
                        {
                            // Typically access to the temporary file was refused. The file is
                            // closed so that the next attempt reopens it, in Append mode once data
                            // has been written.
                            UpdateManager.Log("Error message2: " + e.Message);
                            if (WriteStream != null)
                            {
                                WriteStream.Flush();
                                WriteStream.Close();
                                WriteStream = null;
                            }
                            // Retry repeats the inner loop on the same response stream. Cancel, or
                            // any other result, returns false.
                            DialogResult res = MessageBox.Show(e.Message, Resources.getResource("errorOccuredDuring") + " " + fileName, MessageBoxButtons.RetryCancel);
                            if (res == DialogResult.Cancel)
                                return false;
                            else
                                if (res == DialogResult.Retry)
                                    continue;

                            return false;
                        }
                        catch (Exception e)
                        {
                            // Read, write and reconnect failures during the transfer end up here.
                            UpdateManager.Log("Error message3: " + e.Message);
                            // Если произошло исключение, то выводим окно с текстом ошибки
                            // При этом запрашиваем разрешения на дальнейшую
                            if (HideErrors)
                            {
                                if (WriteStream != null)
                                {
                                    WriteStream.Flush();
                                    WriteStream.Close();
                                    WriteStream = null;
                                }
                                return false;
                            }
                            else if (!(e is System.Threading.ThreadAbortException))
                            {
                                // Uses the shared static counter, so failures in earlier files
                                // shorten the silent-retry budget of later ones.
                                tryingCount++;
                                if (tryingCount < tryingMax)
                                {
                                    System.Threading.Thread.Sleep(300);
                                    UpdateManager.Log("Error amount: " + tryingCount);
                                    // Leaves the inner loop for a new connection from
                                    // DownloadedSize. WriteStream stays open and keeps appending.
                                    break;
                                }
                                else
                                {
                                    UpdateManager.Log("Too much errors during files downloading: " + tryingCount);
                                    // Past tryingMax every further failure shows this dialog,
                                    // because tryingCount is not reset here.
                                    DialogResult res = MessageBox.Show(e.Message + "\n" + Resources.getResource("tryAgain"), Resources.getResource("errorOccuredDuring") + " " + fileName, MessageBoxButtons.RetryCancel);
                                    if (res == DialogResult.Retry)
                                    {
                                        // Retry reconnects with the counter still above the limit,
                                        // so the next failure asks again.
                                        break;
                                    }
                                }
                            }
                            // A thread abort, or Cancel in the dialog, closes the file and gives
                            // up.
                            if (WriteStream != null)
                            {
                                WriteStream.Flush();
                                WriteStream.Close();
                                WriteStream = null;
                            }
                            return false;
                        }
                    }
                }
            }
            finally
            {
                // Закрываем открытые потоки.
                if (ReadStream != null)
                {
                    // Runs on every return. It releases the network stream and response, and
                    // flushes and closes the file when a catch path left it open.
                    ReadStream.Close();
                    ReadStream.Dispose();
                    ReadStream = null;
                }
                if (Res != null)
                {
                    Res.Close();
                    Res = null;
                }
                if (WriteStream != null)
                {
                    WriteStream.Flush();
                    WriteStream.Close();
                }
            }
        }

        #region загрузка по ссылке

        /// <summary>
        /// Unlike DownLoad, path is used as the complete URL, and fileName only appears in log and
        /// dialog text. No timeout or KeepAlive is set, so the request defaults apply. There is no
        /// finally block, so each return path closes its own streams.
        /// </summary>
        public bool FullUriDownLoad(string path, string fileName, string tmpFileName)
        {
            FileStream WriteStream = null;          //поток, в которой мы записываем информацию
            Stream ReadStream = null;               //поток, из которого мы считываем информацию

            long FileSize = 0;                      //общий размер файла для скачивания 
            HttpWebRequest Req;                     //объект с информацией о запросе 
            HttpWebResponse Res = null;             //объект с информацией о ответе
            Byte[] data = new Byte[REQUEST_SIZE];   //буфер для чтения данных
            int size = 0;                           //количество считанных байтов
            long DownloadedSize = 0;                //количество скачанных байтов

            // Same preparation as in DownLoad: creates the folder, removes the stale temporary
            // file, and ignores errors.
            try//создаем папки при их отсутствии
            {
                string folderName = Path.GetDirectoryName(tmpFileName);
                if (!Directory.Exists(folderName))
                    Directory.CreateDirectory(folderName);
            }
            catch (Exception)
            {
            }

            // Убираем в случае наличия уже созданный и неиспользуемый временный файл
            try
            {
                if (File.Exists(tmpFileName))
                {
                    File.SetAttributes(tmpFileName, FileAttributes.Normal);
                    File.Delete(tmpFileName);
                }
            }
            catch (Exception)
            {

            }

            // Each pass sends a request, ranged from DownloadedSize once data exists, and then
            // streams into the file.
            while (true)
            {
                try
                {
                    // Создаем запрос на получение файла. Создаем объект Request и присваиваем
                    // ему адрес файла.
                    Req = (HttpWebRequest)WebRequest.Create(path);

                    // The offset is cast to int for AddRange, as in DownLoad.
                    if (DownloadedSize > 0)
                        Req.AddRange((int)DownloadedSize);

                    if (FProxyEnabled)
                    {
                        // Дабавляем в запрос информацию о порокси-сервере
                        string proxyAdress = GetProxyAddress;
                        if (proxyAdress != "")
                            Req.Proxy = new WebProxy(proxyAdress);
                        else
                            Req.Proxy = WebProxy.GetDefaultProxy();

                        // Добавляем в запрос данные для авторизации
                        ICredentials Cred = GetCredentials;
                        if (Cred != null)
                            Req.Proxy.Credentials = Cred;
                    }
                    else
                        Req.Proxy = null;

                    // Закрываем предыдущее соединение, если такое есть.
                    if (Res != null)
                        Res.Close();
                    // Получаем ответ на наш запрос.
                    Res = (HttpWebResponse)Req.GetResponse();
                    // Получаем размер запрашиваемого файла. Если файла нет, то получаем
                    // в качестве значения -1
                    ReadStream = Res.GetResponseStream();
                    // ContentLength of -1 is not rejected here. With nothing downloaded, FileSize
                    // becomes -1, so the first zero read ends the loop as a normal completion.
                    FileSize = Res.ContentLength;
                    // На запрос с диапазоном приходит только остаток файла
                    FileSize += DownloadedSize;
                }
                catch (Exception e)
                {
                    // There is no retry counter: every connection failure shows a dialog, unless
                    // HideErrors is set or the thread is aborting, and those cases return false.
                    UpdateManager.Log("Error message4: " + e.Message);
                    if (!HideErrors)
                        if (!(e is System.Threading.ThreadAbortException))
                        {
                            DialogResult res = MessageBox.Show(e.Message + "\n" + Resources.getResource("tryAgain"), Resources.getResource("errorOccuredDuring") + " " + fileName, MessageBoxButtons.RetryCancel);
                            if (res == DialogResult.Retry)
                                continue;
                        }
                    return false;
                }
                // Inner loop, with the same continue and break roles as in DownLoad.
                while (true)
                {
                    try
                    {
                        // Append mode keeps earlier bytes after an UnauthorizedAccessException has
                        // closed the file.
                        if (WriteStream == null)
                            WriteStream = new FileStream(tmpFileName, DownloadedSize == 0 ? FileMode.Create : FileMode.Append);

                        do
                        {
                            // Если закончили работу (всё закончлось или отменили загрузку), то
                            // прерываем процесс
                            if (interruptDownloading)
                            {
                                // Закрываем открытые потоки.
                                ReadStream.Close();
                                // This method has no finally, so a cancelled transfer closes the
                                // read stream, the response and the file here before returning.
                                Res.Close();
                                WriteStream.Close();
                                return false;
                            }
                            // Читаем данные из входного потока.
                            size = ReadStream.Read(data, 0, REQUEST_SIZE);

                            // A zero read short of the expected total triggers a ranged reconnect
                            // from the current offset.
                            if (size == 0 && DownloadedSize < FileSize)
                            {
                                UpdateManager.Log("Downloading file " + fileName + " ended unexpectedly. Try again...");
                                ReadStream.Close();

                                // The reconnect reuses the proxy rules of the first request but
                                // not the earlier cleanup of the previous response.
                                Req = (HttpWebRequest)WebRequest.Create(path);
                                Req.AddRange((int)DownloadedSize);
                                if (FProxyEnabled)
                                {
                                    string proxyAdress = GetProxyAddress;
                                    if (proxyAdress != "")
                                        Req.Proxy = new WebProxy(proxyAdress);
                                    else
                                        Req.Proxy = WebProxy.GetDefaultProxy();
                                    ICredentials Cred = GetCredentials;
                                    if (Cred != null)
                                        Req.Proxy.Credentials = Cred;
                                }
                                else
                                    Req.Proxy = null;
                                Res = (HttpWebResponse)Req.GetResponse();
                                ReadStream = Res.GetResponseStream();
                                // Keeps the do-while running so the new stream is read on the next
                                // pass.
                                size = 1;
                            }
                            else
                            {
                                // Записываем файл. Таким образом мы пропускаем файл через свой пк
                                // При этом процессор испытывает дополнительную нагрузку.
                                WriteStream.Write(data, 0, size);

                                // Only the local offset advances. The static LoadingCounter is not
                                // updated by this method.
                                DownloadedSize += size;

                                if (OnProgress != null)
                                    OnProgress(size);

                            }
                        }
                        // Пока не будет считан весь файл
                        while (size > 0);
                        // Закрываем потоки.
                        ReadStream.Close();
                        // Returns true only after the file has been flushed and closed.
                        WriteStream.Flush();
                        WriteStream.Close();
                        return true;
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        // Handles refused access to the temporary file by closing it, so that a
                        // retry reopens it.
                        UpdateManager.Log("Error message5: " + e.Message);
                        if (WriteStream != null)
                        {
                            WriteStream.Flush();
                            WriteStream.Close();
                            WriteStream = null;
                        }
                        // Retry repeats the inner loop on the current stream. Cancel, or any other
                        // result, returns false.
                        DialogResult res = MessageBox.Show(e.Message, Resources.getResource("errorOccuredDuring") + " " + fileName, MessageBoxButtons.RetryCancel);
                        if (res == DialogResult.Cancel)
                            return false;
                        else
                            if (res == DialogResult.Retry)
                                continue;

                        return false;
                    }
                    catch (Exception e)
                    {
                        // Read, write and reconnect errors end up here, with no silent retries and
                        // no counter.
                        UpdateManager.Log("Error message6: " + e.Message);
                        // Если произошло исключение, то выводим окно с текстом ошибки
                        // При этом запрашиваем разрешения на дальнейшую
                        if (!HideErrors)
                            if (!(e is System.Threading.ThreadAbortException))
                            {
                                // Retry leaves the inner loop, and the outer loop then sends a new
                                // request from DownloadedSize.
                                DialogResult res = MessageBox.Show(e.Message + "\n" + Resources.getResource("tryAgain"), Resources.getResource("errorOccuredDuring") + " " + fileName, MessageBoxButtons.RetryCancel);
                                if (res == DialogResult.Retry)
                                    break;
                            }
                        // A thread abort, HideErrors or Cancel closes the file and returns false.
                        if (WriteStream != null)
                        {
                            WriteStream.Flush();
                            WriteStream.Close();
                        }
                        return false;
                    }
                }
            }
        }
        #endregion
    }
}
