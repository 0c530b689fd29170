using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Veldaren.Net.Nntp
{
    /// <summary>
    /// NNTP протокол на языке С#
    /// Имеется поддержка socks5 прокси сервера, причем можно работать без использования прокси.
    /// для этого в ConnectionType передавать значение ConnectionTypes.NoProxy
    /// </summary>
    public class NNTPlib
    {
        #region "NNTP declaring"

        /// <summary>
        /// Uses to return error info from NNTP objects
        /// </summary>
        public ErrorInfo EI
        {
            get
            {
                return ei;
            }
            set
            {
                ei = value;
            }
        }

        //object used to support thread-sync
        private SocketOperation SO;

        //Error-processing object
        public ErrorProcess EP = new ErrorProcess();

        //to store the last error data (see EI propety declaration)
        private ErrorInfo ei = new ErrorInfo();

        //stores current group name
        private string curGroup = string.Empty;

        /// <summary>
        /// This event is raise before getting the messages from server (body, article or head commands).
        /// </summary>
        public event BeforeGetMessageEventHandler BeforeGet;

        /// <summary>
        /// External event holder for adding new message in statistics container.
        /// </summary>
        public AddMessageStatProc AddMessageStat;

        /// <summary>
        /// External event holder for update message attributes in statistics container.
        /// </summary>
        public UpdateMessageStatProc UpdateMessageStat;

        /// <summary>
        /// External event holder for work with bytes sending from message input buffer.
        /// External function will show the bytes count remnent only.
        /// </summary>
        public UpdateMessageSendingProc UpdateMessageSending;

        /// <summary>
        /// External event holder for update in some indicator of bytes receiving.
        /// External function will show about last receiving.
        /// </summary>
        public UpdateMessageSendingProc UpdateBytesSending;

        #endregion "NNTP declaring"

        public NNTPlib()
        {

        }

        /// <summary>
        /// Connecting NNTP socket to the remote host.
        /// </summary>
        /// <param name="CP">Passing the connection parameters which defined the connection properties</param>
        /// <param name="AP">Provide authorization parameters to be passed to remote nntp-server</param>
        /// <returns>True if connection established successfully, false otherwise</returns>
        public bool Connect(ConnectionParams CP, AuthParams AP)
        {
            // Create socket operator object
            SO = new SocketOperation(UpdateBytesSending);

            // Create timer to check connection timeout
            System.Timers.Timer t = new System.Timers.Timer(CP.ConnectionTimeout);
            // One-shot timer. If Connect is still running when it fires and the socket is not
            // connected, TimeoutElapsed closes the socket, which makes the blocking connect fail.
            t.Elapsed += new System.Timers.ElapsedEventHandler(TimeoutElapsed);
            t.AutoReset = false;
            t.Start();
            bool result = false;

            // connection process
            if (CP is ConnectionDirect)
                result = SO.ConnectDirect(CP);
            else if (CP is ConnectionSocks5)
                result = SO.ConnectSocks5(CP);
            else
            {
                // Code 666 marks errors made up by this library rather than sent by the server.
                // The numeric prefix lets EP parse it like a server reply.
                EI = EP.GetErrorInfo("666 Unsupported Connection Type");
                return false;
            }

            // The timer is stopped only after a connect attempt that did not throw. It is stopped
            // before authentication, so the connect timeout does not cover login.
            t.Stop();

            //if connection was not established...
            if (!result)
                EI = EP.GetErrorInfo("666 Connection Failed");

            // if connection is ok, then start authentication procedure
            if (result && AP != null)
                result = Auth(AP.Username, AP.Password);


            // MODE READER is sent even when connect or login failed. It is sent after
            // authentication, so the reply to it stays in the queue and is read by whatever
            // command runs next.
            SO.SendMessage("MODE READER" + "\r\n");
            return result;
        }

        private bool Auth(string UserName, string Password)
        {
            // USER and PASS are sent back to back without waiting for the reply to USER. The loop
            // below reads replies until 281 (login accepted). The reply to USER is expected to
            // pass IsOk so the loop gets to the PASS result.
            SO.SendMessage("AUTHINFO USER " + UserName + "\r\n");
            SO.SendMessage("AUTHINFO PASS " + Password + "\r\n");

            // This loop has no timeout check. It ends only on 281, on a reply that IsOk rejects,
            // or on a lost connection.
            while (true)
            {
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return false;
                }

                string MessageItem = SO.GetMessageItem();
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return false;
                }

                // Any code other than 281 that IsOk accepts, such as the reply to USER, is skipped
                // and the loop keeps reading.
                if (EP.GetCode(MessageItem) == 281)
                    break;
            }
            return true;
        }

 
        /// <summary>
        /// Getting all groups from server
        /// Requires some minutues for perform
        /// </summary>
        /// <param name="groupsNames">External holder of group names</param>
        /// <param name="evHandler">Passing function will be executed after each group receiving</param>
        public void GroupsList(ArrayList groupsNames, EventHandler evHandler)
        {
            // Request groups list
            SO.SendMessage("LIST" + "\r\n");

            // While groups list waiting
            while (true)
            {

                // If socket disconnected or was broke then mark the error and exit
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return;
                }

                // If too much timeout progress
                if (SO.Timeout.TotalSeconds > 60)
                {
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    return;
                }
                #region "Read next nntp response and checking for valid code"

                string MessageItem = SO.GetMessageItem();
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return;
                }

                // Lines before 215 are skipped, for example a leftover reply to MODE READER. On a
                // busy connection the queued lines of another reply could be skipped here too.
                if (EP.GetCode(MessageItem) == 215)
                    break;

                #endregion "Read next nntp response and checking for valid code"
                // A 2 ms pause between polls keeps the loop from spinning at full speed while
                // GetMessageItem is waiting for data.
                System.Threading.Thread.Sleep(2);
            }

            // While end of gule waiting
            while (true)
            {
                // If something went wrong - mark the error and exit
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    break;
                }

                // If timeout elapsed too much...
                if (SO.Timeout.TotalSeconds > 60)
                {
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    break;
                }
                // Getting next group from server
                string MessageItem = SO.GetMessageItem();
                // if it null or empty - skipping
                if (MessageItem == "" || MessageItem == null)
                    continue;
                // If end of list coming...
                if (MessageItem == SocketOperation.EndOfReply)
                    break;

                // Comparing number of fields in received NNTP-item
                if (MessageItem.Split(' ').Length == 4)
                {
                    // Creating GroupItem object and filling by recived NNTP-item
                    GroupItem gi = new GroupItem(MessageItem.Split(' ')[0],
                        int.Parse(MessageItem.Split(' ')[1]),
                        int.Parse(MessageItem.Split(' ')[2]),
                        MessageItem.Split(' ')[3] == "n" ? false : true);

                    // Adding group to GroupItem list
                    if (groupsNames != null) groupsNames.Add(gi);

                    // Call the passing  handler that can be used to show some indication in main thread
                   if (evHandler != null) evHandler(gi, null);
                }
            }

        }


      /// <summary>
        /// Getting the new news from the server and fill them to external holders: groupsNames and evHandler
        /// </summary>
        /// <param name="DT">Date from which the search will be performed</param>
        /// <param name="Distributions">Using to search news contained Distributions as part of the address. If the parameter isn't used, use empty string</param>
        /// <param name="groupsNames">External list-holder - important!</param>
        /// <param name="evHandler">External EventHANDLER</param>
        public void NewGroups(DateTime DT, string Distributions, ArrayList groupsNames, EventHandler evHandler)
        {
            // Remember the filter before forming the request part
            string distributionFilter = Distributions;

            // The distributions list is sent in angle brackets after the date, for example
            // "NEWGROUPS 240131 120000 <alt>". The value as given is kept apart in
            // distributionFilter to filter the names on the client side.
            if (Distributions != null && Distributions.Length > 0)
                Distributions = " <" + Distributions + ">";
            else
                Distributions = "";

            // Sending request
            SO.SendMessage("NEWGROUPS " + DT.ToString("yyMMdd HHmmss") + Distributions + "\r\n");

            // While groups list waiting
            while (true)
            {

                // If socket disconnected or was broke then mark the error and exit
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return;
                }

                // If too much timeout progress
                if (SO.Timeout.TotalSeconds > 60)
                {
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    return;
                }

                #region "Read next nntp response and checking for valid code"

                string MessageItem = SO.GetMessageItem();
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return;
                }

                // 231 opens the list of new groups. Other lines that IsOk accepts are skipped.
                if (EP.GetCode(MessageItem) == 231)
                    break;

                #endregion "Read next nntp response and checking for valid code"
            }


            // While end of gule waiting
            while (true)
            {
                // If something went wrong - mark the error and exit
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    break;
                }

                // If timeout elapsed too much...
                if (SO.Timeout.TotalSeconds > 60)
                {
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    break;
                }

                // Getting next group from server
                string MessageItem = SO.GetMessageItem();

                // if it null or empty - skipping
                if (MessageItem == "" || MessageItem == null)
                    continue;

                // If end of list coming...
                if (MessageItem == SocketOperation.EndOfReply)
                    return;

                // Comparing number of fields in received NNTP-item
                if (MessageItem.Split(' ').Length == 4)
                {
                    // Creating GroupItem object and filling by recived NNTP-item
                    GroupItem gi = new GroupItem(MessageItem.Split(' ')[0],
                        int.Parse(MessageItem.Split(' ')[1]),
                        int.Parse(MessageItem.Split(' ')[2]),
                        MessageItem.Split(' ')[3] == "n" ? false : true);

                    // With four fields, a group passes the filter if the filter text appears
                    // anywhere in its name.
                    if (distributionFilter == null || distributionFilter.Length <= 0)
                    {
                        // Adding group to GroupItem list
                        if (groupsNames != null) groupsNames.Add(gi);

                        // Call the passing  handler that can be used to show some indication in main thread
                        if (evHandler != null) evHandler(gi, null);
                    }
                    else if (gi.GroupName.IndexOf(distributionFilter) >= 0)
                    {
                        // Adding group to GroupItem list
                        if (groupsNames != null) groupsNames.Add(gi);

                        // Call the passing  handler that can be used to show some indication in main thread
                        if (evHandler != null) evHandler(gi, null);
                    }
                }
                else
                {
                    // Creating GroupItem object and filling by recived NNTP-item
                    GroupItem gi = new GroupItem(MessageItem.Split(' ')[0],
                        0, 0, false);

                    // With any other field count, only the name is kept, with counts 0/0 and flag
                    // false. Here the filter must match at the start of the name, not anywhere in
                    // it.
                    if (distributionFilter == null || distributionFilter.Length <= 0)
                    {
                        // Adding group to GroupItem list
                        if (groupsNames != null) groupsNames.Add(gi);

                        // Call the passing  handler that can be used to show some indication in main thread
                        if (evHandler != null) evHandler(gi, null);
                    }
                    else if (gi.GroupName.IndexOf(distributionFilter) == 0)
                    {
                        // Adding group to GroupItem list
                        if (groupsNames != null) groupsNames.Add(gi);

                        // Call the passing  handler that can be used to show some indication in main thread
                        if (evHandler != null) evHandler(gi, null);
                    }
                }
            }
        }


        /// <summary>
        /// Send message to the server. If there too failures - call the ErrorInfo dialog with failure message.
        /// </summary>
        /// <param name="Message">String value to send to the server.</param>
        /// <returns>True if message sent correctly, false if there were errors.</returns>
        public bool PostMessage(string Message)
        {

            // Sending POST command to the server
            SO.SendMessage("POST" + "\r\n");

            // Waits for 340 (send the article). Any other reply that IsOk accepts is skipped, and
            // a reply it rejects ends the post with false.
            while (true)
            {
                #region "Checking wether all ok. If not - return false and show the error message"

                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return false;
                }

                if (SO.Timeout.TotalSeconds > 60)
                {
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    return false;
                }

                string MessageItem = SO.GetMessageItem();
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return false;
                }

                #endregion "Checking wether all ok. If not - return false and show the error message"

                #region "If no errors - send the message. Usually even in error messages something skipping..."

                // The message is sent as is. No dot-stuffing is applied to lines that start with
                // ".", and no CRLF line endings are enforced, so the caller must supply text
                // already in wire form.
                if (EP.GetCode(MessageItem) == 340)
                {
                    // 3000 - estimated size of portion
                    int portion = 3000;

                    // Current step by portion
                    int currentPos = 0;

                    // Sending message to the server by 3000 bytes portions...
                    while (currentPos < Message.Length)
                    {
                        // Sends in 3000-character slices, for example 7000 characters go as 3000,
                        // 3000, 1000. The slice size counts characters, not encoded bytes.
                        int curPortion = Math.Min(portion, Message.Length - currentPos);
                        string _memBuff = Message.Substring(currentPos, curPortion);
                        currentPos += curPortion;

                        // Calls the external event to update the information of sending of current message.
                        // External function will indicate the lenth of bytes remained to send only.
                        if (UpdateMessageSending != null) UpdateMessageSending(currentPos);

                        // Actual sending occurs here
                        SO.SendMessage(_memBuff);
                    }

                    // Sending end of message
                    SO.SendMessage("\r\n.\r\n");

                    // Wating for NNTP reply
                    while (true)
                    {

                        if (!SO.Connected)
                        {
                            EI = EP.GetErrorInfo("999 Connection Lost");
                            return false;
                        }

                        if (SO.Timeout.TotalSeconds > 60)
                        {
                            EI = EP.GetErrorInfo("999 TimeOut elapsed");
                            return false;
                        }

                        MessageItem = SO.GetMessageItem();
                        if (!EP.IsOk(MessageItem))
                        {
                            EI = EP.GetErrorInfo(MessageItem);
                            return false;
                        }

                        // 240 confirms the article was posted. Other lines that IsOk accepts are
                        // skipped until it comes.
                        if (EP.GetCode(MessageItem) == 240)
                            break;

                        System.Threading.Thread.Sleep(2);
                    }

                    // No errors - return true...
                    return true;
                }

                #endregion "If no errors - send the message. Usually even in error messages something skipping..."

                System.Threading.Thread.Sleep(2);
            }
        }

      
        /// <summary>
        /// Getting entire message from server.
        /// </summary>
        /// <param name="AP">Due to this parameter user can specify whether he prefers to get a head, body or entire message. </param>
        /// <param name="xover">Xover parameters (subject and size) to fill the message items</param>
        /// <returns>ArrayList contained entire current message or null if errors were ocured</returns>
        public ArrayList GetMessages(ArticleParams AP, XoverParams xover)
        {
            // Creating return result object
            ArrayList ret = new ArrayList();

            // If object contains ID list...
            if (AP is ArticleParamsMSGID)
            {
                // For each ID in list...
                foreach (string MsgId in ((ArticleParamsMSGID)AP).MsgIds)
                {

                    // Creating two-way external-internal event object
                    OnBeforeGetMessageEventArgs e = new OnBeforeGetMessageEventArgs(MsgId);

                    // Calls the external function which has the possibility to cancel getting the certain message
                    if (BeforeGet != null) BeforeGet(this, e);

                    // If external program didn't reject the selected item...
                    if (!e.Cancel)
                    {

                        // Creating ArticleItem structure to store the message internal data
                        ArticleItem oneMessage = new ArticleItem();

                        // Filling 
                        oneMessage.Content = string.Empty;
                        // Every fetched item gets the same subject and size from one xover value.
                        // With several ids in the list they all share it, and xover must not be
                        // null.
                        oneMessage.Subject = xover.Subject;
                        oneMessage.Size = xover.Size;

                        // If want to react the whole message...
                        if (((ArticleParamsMSGID)AP).AP == ArticleParts.ARTICLE || ((ArticleParamsMSGID)AP).AP == ArticleParts.ARTICLE_HEAD || ((ArticleParamsMSGID)AP).AP == ArticleParts.ARTICLE_BODY)
                        {
                            // Any single failed fetch drops all articles fetched so far and
                            // returns null, with the cause in EI.
                            if (!Article(MsgId, ref oneMessage))
                                return null;
                        }
                        // If want to get body only..
                        else if (((ArticleParamsMSGID)AP).AP == ArticleParts.BODY)
                        {
                            if (!Body(MsgId, ref oneMessage))
                                return null;
                        }
                        // If want to get the head only...
                        else if (((ArticleParamsMSGID)AP).AP == ArticleParts.HEAD)
                        {
                            if (!Head(MsgId, ref oneMessage))
                                return null;
                        }

                        // Adding item to return holder
                        ret.Add(oneMessage);
                    }
                }
            }
            else if (AP is ArticleParamsMSGNUM)
            {
                // For each number in list...
                foreach (int MsgNum in ((ArticleParamsMSGNUM)AP).MsgNums)
                {
                    // Creating return result object
                    ArticleItem oneMessage = new ArticleItem();

                    // Since we working with UID (numbers): msgnum = ID
                    oneMessage.Content = string.Empty;
                    // The number is used as the id, so the server gets it as an article number in
                    // the current group. A group must already be selected with ChangeGroup.
                    oneMessage.MsgId = MsgNum.ToString();

                    // Creating two-way external-internal event object
                    OnBeforeGetMessageEventArgs arg = new OnBeforeGetMessageEventArgs(MsgNum.ToString());

                    // Calls the external function which has the possibility to cancel getting the certain message
                    if (BeforeGet != null) BeforeGet(this, arg);

                    oneMessage.Subject = xover.Subject;
                    oneMessage.Size = xover.Size;

                    // If external program didn't reject the selected item...
                    if (!arg.Cancel)
                    {
                        // If want to react the whole message...
                        if (((ArticleParamsMSGNUM)AP).AP == ArticleParts.ARTICLE || ((ArticleParamsMSGNUM)AP).AP == ArticleParts.ARTICLE_HEAD || ((ArticleParamsMSGNUM)AP).AP == ArticleParts.ARTICLE_BODY)
                        {
                            if (!Article(oneMessage.MsgId, ref oneMessage))
                                return null;
                        }
                        // If want to get body only..
                        else if (((ArticleParamsMSGNUM)AP).AP == ArticleParts.BODY)
                        {
                            if (!Body(oneMessage.MsgId, ref oneMessage))
                                return null;
                        }
                        // If want to get the head only...
                        else if (((ArticleParamsMSGNUM)AP).AP == ArticleParts.HEAD)
                        {
                            if (!Head(oneMessage.MsgId, ref oneMessage))
                                return null;
                        }

                        // Adding item to return holder
                        ret.Add(oneMessage);
                    }
                }
            }
            else
            {
                EI = EP.GetErrorInfo("666 Unknown ArticleParams object");
                return null;
            }
            return ret;
        }

       
        /// <summary>
        /// Searching for new messages from a certain date
        /// </summary>
        /// <param name="Group">String value contained the group to be searched</param>
        /// <param name="DT">Date from which the search will be performed </param>
        /// <returns></returns>
        public ArrayList NewNews(string Group, DateTime DT)
        {
            // The result holds raw message-id lines. An empty list means the server reported no
            // new articles.
            ArrayList ret = new ArrayList();

            // Sending search request
            SO.SendMessage("NEWNEWS " + Group + " " + DT.ToString("yyMMdd HHmmss") + "\r\n");

            // Waiting for response
            while (true)
            {

                // Check for connection state
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return null;
                }

                // Now receive message
                string MessageItem = SO.GetMessageItem();

                // If not ok - return null
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return null;
                }

                //if all ok and in the message is 230 code (succeeded code), skip the cycle and
                // continue receiving process
                if (EP.GetCode(MessageItem) == 230)
                    break;

                // Sleep for 2 ms
                System.Threading.Thread.Sleep(2);
            }

            // This list loop runs until "." arrives, the connection drops or 60 seconds pass
            // with nothing received.
            while (true)
            {
                // Check for connection state. If failed - return null
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return null;
                }

                // If timeout elapsed too much...
                if (SO.Timeout.TotalSeconds > 60)
                {
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    return null;
                }

                // ...and get next string
                string MessageItem = SO.GetMessageItem();

                // if the value exists...
                if (MessageItem != null)
                {
                    // If end of list coming, break the cycle
                    if (MessageItem == SocketOperation.EndOfReply)
                        break;

                    // Adding received item to the list
                    ret.Add(MessageItem);
                }

                // Sleep for 2 ms
                System.Threading.Thread.Sleep(2);
            }

            // Return the resulted array
            return ret;
        }

        /// <summary>
        /// Fetch the article of a certain message by its id from NNTP server
        /// </summary>
        /// <param name="MsgId">String value contained the message id (in format <id>)</param>
        /// <param name="AI">Passing holder of the article content</param>
        /// <returns>Message object</returns>
        private bool Article(string MsgId, ref ArticleItem AI)
        {
            // Sending article command to the server
            SO.SendMessage("ARTICLE " + MsgId + "\r\n");

            // Waiting for normal server response
            while (true)
            {
                // Waits for 220. Other lines that IsOk accepts are skipped, which lets leftover
                // replies from earlier commands drain first.
                System.Threading.Thread.Sleep(1);
                #region "Checking wether all ok. If not - return false and show the error message"

                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return false;
                }

                if (SO.Timeout.TotalSeconds > 60)
                {
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    return false;
                }

                string MessageItem = SO.GetMessageItem();
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return false;
                }

                #endregion "Checking wether all ok. If not - return false and show the error message"

                if (EP.GetCode(MessageItem) == 220)
                {
                    // Message number and message-id can be extracted from 220 NNTP message
                    AI.MsgId = ResponseField(MessageItem, 2, MsgId);
                    break;
                }
            }

            // Calling the diplay method
            if (AddMessageStat != null) AddMessageStat(MsgId, AI.Subject, 0, AI.Size, curGroup);

            // iterant fixes when progress is reported. A report goes out each time the buffer
            // grows past the next multiple of 20000 characters, so the first comes after the first
            // line (length > 0) and then at about 20000 and 40000.
            int iterant = 0;
            int howOften = 0;

            StringBuilder memBuff = new StringBuilder();
            while (true)
            {
                // To give the chance to do something to other threads
                if (howOften++ % 20 == 0) System.Threading.Thread.Sleep(1);

                // Checking wether all ok. If not - return false and show the error message
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return false;
                }

                if (SO.Timeout.TotalSeconds > 60)
                {
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    return false;
                }


                // If connection OK, then check the receive bufer 
                string MessageItem = SO.GetMessageItem();
                if (MessageItem != null)
                {
                    // Sampling the buffer
                    if (MessageItem == SocketOperation.EndOfReply)
                    {
                        // At the end the full size from xover is reported, not the number of
                        // characters received, so the progress display reaches its target.
                        if (UpdateMessageStat != null) UpdateMessageStat(MsgId, AI.Size);
                        break;
                    }

                    // Adding to buffer
                    memBuff.Append(MessageItem + "\r\n");

                    // Call external statistic-update function
                    if (UpdateMessageStat != null && memBuff.Length > iterant * 20000)
                    {
                        iterant++;
                        UpdateMessageStat(MsgId, memBuff.Length);
                    }
                }
            }

            // Fill the return structure
            AI.Content = memBuff.ToString();

            return true;
        }

        
        /// <summary>
        /// Selecting the current group on the server
        /// </summary>
        /// <param name="Group">String value contained the group name</param>
        /// <returns>GroupItem object of the selected group or null if errors were ocured</returns>
        public GroupItem ChangeGroup(string Group)
        {
            // Select needed group from the server
            SO.SendMessage("GROUP " + Group + "\r\n");

            // curGroup is set before the server answers, so it keeps the requested name even when
            // the GROUP command fails.
            curGroup = Group;
            // Waiting for a normal response
            while (true)
            {
                // Checking for error
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return null;
                }

                string MessageItem = SO.GetMessageItem();

                // Checking it for correctness
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return null;
                }

                // If all ok...
                if (EP.GetCode(MessageItem) == 211)
                {
                    // Decompose the answer to basic parts
                    string[] fields = MessageItem.Split(' ');
                    // The 211 reply is "211 count low high name". Field 4 is the name, field 3 the
                    // high mark and field 2 the low mark. A short or non-numeric reply makes null
                    // with EI left unchanged.
                    try
                    {
                        // Create new group item return value
                        GroupItem gi = new GroupItem(fields[4],
                            int.Parse(fields[3]), int.Parse(fields[2]), false);
                        // items lists every article number from the low to the high mark
                        gi.items = new ArrayList();
                        for (int n = gi.FirstKnown; n <= gi.LastKnown; n++)
                            gi.items.Add(n);

                        // Fill the return value
                        return gi;
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
        }

       
        /// <summary>
        /// Getting the head of the certain message by the message id
        /// </summary>
        /// <param name="MsgId">String value contained the message Id in format <id></param>
        /// <param name="AI">Passing holder of the head content.</param>
        /// <returns>Message object</returns>
        private bool Head(string MsgId, ref ArticleItem AI)
        {
            // Sending header request
            SO.SendMessage("HEAD " + MsgId + "\r\n");

            // Waiting for response
            while (true)
            {

                // Check for connection
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return false;
                }

                string MessageItem = SO.GetMessageItem();

                // Checking for response correctness
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return false;
                }

                // If all ok...
                if (EP.GetCode(MessageItem) == 221)
                {
                    // extracting message id
                    AI.MsgId = ResponseField(MessageItem, 2, MsgId);
                    break;
                }
                System.Threading.Thread.Sleep(2);
            }

            // Updating the stat
            if (AddMessageStat != null) AddMessageStat(MsgId, AI.Subject, 0, AI.Size, curGroup);

            // waiting for end of list
            int iterant = 0;
            // The header read loop has no timeout check, unlike Body and Article.
            while (true)
            {

                // Checking for connection
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return false;
                }

                string MessageItem = SO.GetMessageItem();

                // If all ok..
                if (MessageItem != null)
                {

                    // If end of the article - return success
                    if (MessageItem == SocketOperation.EndOfReply)
                    {
                        if (UpdateMessageStat != null) UpdateMessageStat(MsgId, AI.Size);
                        break;
                    }

                    // Adding response to the internal holder
                    AI.Content += MessageItem + "\r\n";

                    // Update statistics info
                    if (UpdateMessageStat != null && AI.Content.Length > iterant * 20000)
                    {
                        iterant++;
                        UpdateMessageStat(MsgId, AI.Content.Length);
                    }
                }
                System.Threading.Thread.Sleep(2);
            }
            return true;
        }

      
        /// <summary>
        /// Getting the body of the certain message by the message id
        /// </summary>
        /// <param name="MsgId">String value contained the message id in format <id></param>
        /// <param name="AI">Passing holder of the body content.</param>
        /// <returns>Message object</returns>
        private bool Body(string MsgId, ref ArticleItem AI)
        {
            // Sending the body request to the server
            SO.SendMessage("BODY " + MsgId + "\r\n");

            // Waiting for the response
            while (true)
            {
                System.Threading.Thread.Sleep(2);
                #region "Checking wether all ok. If not - return false and show the error message"

                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return false;
                }

                if (SO.Timeout.TotalSeconds > 60)
                {
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    return false;
                }
                

                string MessageItem = SO.GetMessageItem();
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return false;
                }

                #endregion "Checking wether all ok. If not - return false and show the error message"

                // If all ok...
                if (EP.GetCode(MessageItem) == 222)
                {
                    // Extract the items from received information
                    AI.MsgId = ResponseField(MessageItem, 2, MsgId);
                    break;
                }
            }

            // Update statistic indicator on the screen
            if (AddMessageStat != null) AddMessageStat(MsgId, AI.Subject, 0, AI.Size, curGroup);

            // waiting for end of list
            int iterant = 0;
            int howOften = 0;
            StringBuilder memBuff = new StringBuilder();
            while (true)
            {
                // Checking wether all ok. If not - return false and show the error message
                if (howOften++ % 30 == 0) System.Threading.Thread.Sleep(1);

                // Check for connection
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return false;
                }

                // Check for timeout
                if (SO.Timeout.TotalSeconds > 60)
                {
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    return false;
                }

                // if all ok, then get next response... 
                string MessageItem = SO.GetMessageItem();
                if (MessageItem != null)
                {
                    // And chec for end of response...
                    if (MessageItem == SocketOperation.EndOfReply)
                    {
                        if (UpdateMessageStat != null) UpdateMessageStat(MsgId, AI.Size);
                        break;
                    }

                    // Add response to the memory buffer
                    memBuff.Append(MessageItem + "\r\n");

                    // Update statistics indicator on the screen
                    if (UpdateMessageStat != null && memBuff.Length > iterant * 20000)
                    {
                        iterant++;
                        UpdateMessageStat(MsgId, memBuff.Length);
                    }
                }
            }

            // Filling the result structure
            AI.Content = memBuff.ToString();

            return true;
        }

        
        /// <summary>
        /// Getting the message by its number id
        /// </summary>
        /// <param name="MsgNum">Int value contained the message Id in format <id></param>
        /// <param name="AI">Passing holder of the article content.</param>
        /// <returns>Message object</returns>
        private bool Stat(int MsgNum, ref ArticleItem AI)
        {
            // Sending article request to the server
            SO.SendMessage("STAT " + MsgNum.ToString() + "\r\n");

            // Waiting for response
            while (true)
            {

                // Checking for connection, if error - skip the return false
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return false;
                }

                string MessageItem = SO.GetMessageItem();

                // Check for response correctness
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return false;
                }

                // If all ok...
                if (EP.GetCode(MessageItem) == 223)
                {
                    // Extract message Id from received response
                    AI.MsgId = ResponseField(MessageItem, 2, MsgNum.ToString());
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the space-separated field of a server response at the given index, or the fallback value if the response has fewer fields.
        /// </summary>
        private static string ResponseField(string response, int index, string fallback)
        {
            string[] parts = response.Split(' ');
            // Fields are split on single spaces, so a double space gives an empty field and moves
            // the index.
            return index < parts.Length ? parts[index] : fallback;
        }

    
        /// <summary>
        /// Sending command QUIT to the server.
        /// </summary>
        public void Quit()
        {
            // Sending QUIT to the server
            SO.SendMessage("QUIT" + "\r\n");

            // Close the socket
            SO.CloseSocket();

        }

        #region "Timer elapsing procedure"

        /// <summary>
        /// Function that called by the main thread and in case of per-specified connection timeout and disconnection failure will close connection.
        /// </summary>
        /// <param name="source">By internal parameter</param>
        /// <param name="e">By internal parameter</param>
        private void TimeoutElapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            // If connection not established...
            if (!SO.Connected)
            {

                // Closing the socket
                SO.CloseSocket();

                // Mark the error
                EI = EP.GetErrorInfo("668 Error. Connection was aborted by timeout");
            }
        }

        #endregion "Timer elapsing procedure"

        #region "Xover"

        /// <summary>
        /// Termporary value showing in external statistics container during XOVER command processing
        /// </summary>
        private static int tempHeaderNo = 0;

      
        /// <summary>
        /// Getting subject and size of certain message.
        /// </summary>
        /// <param name="MsgNumId">String value containing the ID of needed message - numeric or string format as needed.</param>
        /// <returns>OnBeforeGetMessageEventArgs object containing subject and size of message</returns>
        public OnBeforeGetMessageEventArgs Xover(string MsgNumId)
        {
            // Sending XOVER request
            SO.SendMessage("XOVER " + MsgNumId + "\r\n");

            // Creating two-way event passing object
            OnBeforeGetMessageEventArgs arg = new OnBeforeGetMessageEventArgs(MsgNumId);

            // Waiting for command confirm
            while (true)
            {

                // If connection lost - return error
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return null;
                }

                // Receive response
                string MessageItem = SO.GetMessageItem();

                // Checking for correctness
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    // A rejected reply returns the args object with no subject or size, not null.
                    // Only a lost connection returns null.
                    return arg;
                }

                // If all ok, skip the cycle
                if (EP.GetCode(MessageItem) == 224)
                    break;

                System.Threading.Thread.Sleep(2);
            }


            // Waiting for response...
            while (true)
            {

                // If error - return null
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return null;
                }

                // Receive response
                string MessageItem = SO.GetMessageItem();

                // If all ok...
                if (MessageItem != null)
                {
                    // If end of xover list - break
                    if (MessageItem == SocketOperation.EndOfReply)
                        break;

                    // Fill subject and size
                    try
                    {
                        // The overview line is tab-separated. Field 1 is the subject and field 6
                        // is taken as the size. A malformed line is skipped, and with several
                        // lines the last good one wins.
                        arg.Subject = MessageItem.Split('\t')[1];
                        arg.Size = int.Parse(MessageItem.Split('\t')[6]);
                    }
                    catch
                    {

                    }
                }
                System.Threading.Thread.Sleep(2);
            }

            // Return the pack - subject and size
            return arg;
        }


      
        /// <summary>
        /// Getting entire helper of message -  number, subject and size.
        /// </summary>
        /// <param name="MsgNumIds">String parameter containing the range of message ID's - numeric or string format as needed in 11-33 format (11-33)/</param>
        /// <param name="Ret">Returning hastable contained needed XoverParams elements with MsgID keys. </param>
        public void Xovers(string MsgNumIds, Hashtable Ret)
        {
            // Temp ID
            string tmpId = (tempHeaderNo++).ToString();

            // Sending XOVER command
            SO.SendMessage("XOVER " + MsgNumIds + "\r\n");

            // Waiting for command confirmation
            while (true)
            {

                // If error - return null
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return;
                }

                // If timeout elpased - sending -1 to statistic holder
                if (SO.Timeout.TotalSeconds > 60)
                {
                    // A size of -1 tells the stats container that this header download stopped on
                    // a timeout.
                    if (UpdateMessageStat != null) UpdateMessageStat(tmpId, -1);
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    return;
                }

                // Receiving the reply...
                string MessageItem = SO.GetMessageItem();

                // If  all ok...
                if (!EP.IsOk(MessageItem))
                {
                    EI = EP.GetErrorInfo(MessageItem);
                    return;
                }

                // If all ok, skip the cycle
                if (EP.GetCode(MessageItem) == 224)
                    break;
                System.Threading.Thread.Sleep(2);

            }

            // Determining the range of quering items
            int range = 0;
            try
            {
                // The range must be "from-to", for example "11-33" gives a range of 22 for the
                // progress total. Any other form fails here with 999, after the 224 reply was
                // already consumed and before its lines are read, so those lines stay queued.
                int from = int.Parse(MsgNumIds.Split('-')[0]);
                int to = int.Parse(MsgNumIds.Split('-')[1]);
                range = (to - from);
            }
            catch
            {
                EI = EP.GetErrorInfo("999 Incorrect XOVER reply");
                return;
            }

            if (AddMessageStat != null) AddMessageStat(tmpId, "Receiving headers.. (counters contains header items)", 0, range, curGroup);

            // Waiting for response...
            int howOften = 0;
            int iterant = 0;
            int currentPos = 0;
            while (true)
            {
                // Sleeping in 1ms to give time to other processes...
                if (howOften++ % 40 == 0) System.Threading.Thread.Sleep(1);

                // If connection lost - return null
                if (!SO.Connected)
                {
                    EI = EP.GetErrorInfo("999 Connection Lost");
                    return;
                }

                // If comnection timed out - mark internal error and call external function
                // wich will know where status bar stops the movement 
                if (SO.Timeout.TotalSeconds > 60)
                {
                    if (UpdateMessageStat != null) UpdateMessageStat(tmpId, -1);
                    EI = EP.GetErrorInfo("999 TimeOut elapsed");
                    return;
                }

                // Receive response
                string MessageItem = SO.GetMessageItem();
                if (MessageItem != null)
                {
                    // if end of list - break
                    if (MessageItem == SocketOperation.EndOfReply)
                        break;

                    // Do response parsing and fill passing holder
                    try
                    {
                        // Key is the article number as an int, field 0. A line that fails to parse
                        // is skipped and not counted.
                        int key = int.Parse(MessageItem.Split('\t')[0]);
                        string subject = MessageItem.Split('\t')[1];
                        int size = int.Parse(MessageItem.Split('\t')[6]);

                        // Put Xover itenm to overcall collection
                        Ret[key] = new XoverParams(subject, size);

                        // Counting the received header items
                        currentPos++;
                    }
                    catch
                    {
                    }

                    // Update statistic counters
                    if (UpdateMessageStat != null && currentPos > iterant * 200)
                    {
                        iterant++;
                        UpdateMessageStat(tmpId, currentPos);
                    }
                }
            }

            // Updating statusbar correctly
            if (UpdateMessageStat != null) UpdateMessageStat(tmpId, --currentPos);
        }

        #endregion "Xover"

    }

    /// <summary>
    /// Internal class,  using for work with sockets
    /// </summary>
    internal class SocketOperation
    {
        /// <summary>
        /// Using socket object
        /// </summary>
        private System.Net.Sockets.Socket sok;

        /// <summary>
        /// External event holder for update in some indicator of bytes receiving.
        /// External function will show about last receiving.
        /// </summary>
        private UpdateMessageSendingProc UpdateBytesSending;

        public SocketOperation(UpdateMessageSendingProc UpdateBytesSending)
        {
            this.UpdateBytesSending = UpdateBytesSending;
        }

        /// <summary>
        /// Single input buffer using to transfer data between rcv-thread and main-thread
        /// </summary>
        private object SyncBuf = new object();
        private StringBuilder Buffer = new StringBuilder();

        /// <summary>
        /// The queued end of a multi-line reply (the lone "." line). A queued line never holds
        /// CRLF, so no data line can equal it.
        /// </summary>
        public const string EndOfReply = ".\r\n";

        /// <summary>
        /// Processing queue. Server may send to local socket the multiply lines in one chank. Thats why we make this collection
        /// </summary>
        private Queue BB = new Queue();

        /// <summary>
        /// Current connection status. False if disconnected or error occure.
        /// </summary>
        public bool Connected = false;

        /// <summary>
        /// The flag indicator of last activity on socket. both sending and receiving.
        /// </summary>
        private DateTime lastActivity = DateTime.Now;

        /// <summary>
        /// Returning the time passed since last sending receiving...
        /// </summary>
        public TimeSpan Timeout
        {
            get
            {
                // Time since the last successful send or receive. Callers give up once this passes
                // 60 seconds. Any data arriving resets it, so a long transfer that keeps flowing
                // never times out.
                return DateTime.Now - lastActivity;
            }
        }

       
        /// <summary>
        /// Direct connection to the specified host via port.
        /// </summary>
        /// <param name="CP">Passing class-holder holded need information for connection - hostname and port.</param>
        /// <returns>True if connection causeded to success, false otherwise.</returns>
        public bool ConnectDirect(ConnectionParams CP)
        {

            // Created as simple TCP Socket
            sok = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                System.Net.Sockets.SocketType.Stream,
                System.Net.Sockets.ProtocolType.Tcp);

            // Try to determine the remote endpoint - connect
            System.Net.IPAddress ipaddr = null;
            try
            {
                // Only the first address that DNS returns is tried. Any resolve or connect failure
                // gives false, and Connected stays false.
                ipaddr = System.Net.Dns.Resolve(CP.ConnectionHost).AddressList[0];
                sok.Connect(new System.Net.IPEndPoint(ipaddr, CP.ConnectionPort));
            }
            catch
            {
                // ..if failed - return false
                return false;
            }


            // If all ok, make the status indicator - TRUE...
            Connected = true;

            // Set some socket options...
            sok.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
                System.Net.Sockets.SocketOptionName.ReceiveTimeout, 30000);

            // Linger is disabled, so Close returns at once and data still unsent is handled by the
            // system in the background.
            System.Net.Sockets.LingerOption LO = new System.Net.Sockets.LingerOption(false, 0);
            sok.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
                System.Net.Sockets.SocketOptionName.Linger, LO);

            // Remember the first step
            lastActivity = DateTime.Now;
            return true;
        }


        /// <summary>
        /// Connecting to the socks5 proxy server.
        /// </summary>
        /// <param name="CP">Passing the proxy server parameters.</param>
        /// <returns>True if proxy-connection made successfully, false otherwise.</returns>
        public bool ConnectSocks5(ConnectionParams CP)
        {

            // making socks5 exchange
            Socks5 S5 = new Socks5(((ConnectionSocks5)CP).Socks5Host, ((ConnectionSocks5)CP).Socks5Login, ((ConnectionSocks5)CP).Socks5Password);

            // using socks5 socket - the same function should be used in both direct and proxy cases
            sok = S5;

            // Connecting to remote server
            if (!S5.Connect(CP.ConnectionHost, CP.ConnectionPort))
                return false;
            else
            {

                Connected = true;

                // Set some socket-options
                sok.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
                    System.Net.Sockets.SocketOptionName.ReceiveTimeout, 30000);

                System.Net.Sockets.LingerOption LO = new System.Net.Sockets.LingerOption(false, 0);
                sok.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
                    System.Net.Sockets.SocketOptionName.Linger, LO);

                // Remember the first step done...
                lastActivity = DateTime.Now;
                return true;
            }
        }

        /// <summary>
        /// Getting the string from buffer.
        /// </summary>
        /// <returns>String value contained next ready text </returns>
        public string GetMessageItem()
        {
            // Return value
            string retstr = null;

            // If buffer is not empty - return by queue
            if (BB.Count > 0)
                retstr = (string)BB.Dequeue();
            else
                // Otherwide try to receive first..
                while (true)
                {
                    // When nothing is waiting on the socket (or the read failed), this sleeps 100
                    // ms and returns null. Every caller must treat null as "no line yet" and poll
                    // again, not as end of data.
                    if (!Rcv())
                    {
                        System.Threading.Thread.Sleep(100);
                        return retstr;
                    }

                    // If socket disconnected - return null
                    if (!Connected)
                        break;

                    // Get buffer 
                    lock (SyncBuf)
                    {
                        // Buffer holds everything received but not yet split into lines. Only
                        // complete CRLF-terminated lines move to the queue, and the unfinished
                        // tail stays here for the next Rcv.
                        string s = Buffer.ToString();

                        // Split by CRLF
                        string[] items = System.Text.RegularExpressions.Regex.Split(s,
                            "\r\n");

                        // If there is one or more \r\n were found...
                        if (items.Length > 1)
                        {
                            // extract available blocks to send queue
                            int iterant = 0;
                            System.Threading.Thread.Sleep(1);
                            for (int i = 0; i < items.Length - 1; i++)
                            {
                                if (iterant++ % 80 == 0) System.Threading.Thread.Sleep(1);

                                // NNTP dot-stuffing: a data line starting with a dot arrives with
                                // an extra dot, so ".." is cut to "." here. A lone "." marks the
                                // end of a multi-line reply and is queued as EndOfReply, which
                                // every reader loop stops on, so a data line "." is kept.
                                if (items[i] == ".")
                                    items[i] = EndOfReply;
                                else if (items[i].StartsWith(".."))
                                    items[i] = items[i].Remove(0, 1);
                                BB.Enqueue(items[i]);
                            }

                            // Forming new buffer - partially (CRLF deleted)...
                            ClearBuffer();
                            Buffer.Append(items[items.Length - 1]);
                            break;
                        }
                    }
                }
            return retstr;
        }

        /// <summary>
        /// Getting all text from the receive buffer
        /// </summary>
        /// <returns>String containing all text from the input buffer</returns>
        public string GetMessagesAll()
        {
            // Getting all almost-completed messages from receive buffer
            lock (SyncBuf)
            {
                string retval = Buffer.ToString();
                ClearBuffer();
                return retval;
            }
        }

      
        /// <summary>
        /// Reset the system input buffer.
        /// </summary>
        /// <param name="BufferPart">Adding text as part of buffer.</param>
        public void PutToBufferStart(string BufferPart)
        {
            // Adding the string the buffer...
            lock (SyncBuf)
            {
                Buffer.Insert(0, BufferPart);
            }
        }

       
        /// <summary>
        /// Clearing the system output buffer
        /// </summary>
        public void ClearBuffer()
        {
            // This swaps the builder without taking SyncBuf. Its callers here already hold the
            // lock when they call it.
            Buffer = new StringBuilder();
        }

   
        /// <summary>
        /// Sending the message to other side.
        /// </summary>
        /// <param name="Message">String value containing the sent text.</param>
        public void SendMessage(string Message)
        {
            try
            {
                // Text is encoded with Encoding.Default, the machine's ANSI code page. Commands
                // and posted articles are therefore sent in that encoding, and replies are decoded
                // the same way in GetString.
                if (sok.Send(GetBytes(Message)) < 0)
                    Connected = false;
                else
                    lastActivity = DateTime.Now;
            }
            catch
            {
                Connected = false;
            }
        }

      
        /// <summary>
        /// Receiving bytes from the remote side character by character
        /// </summary>
        /// <returns>True if message received completely, False - if some error were occured.</returns>
        private bool Rcv()
        {
            try
            {

                // Checking the connection state: readable with nothing to read means the other
                // side has closed the connection
                if (sok.Poll(0, System.Net.Sockets.SelectMode.SelectRead) && sok.Available == 0)
                    Connected = false;

                // Seems it wrong
                if (sok.Available > 0)
                {
                    // remember the time of last activity
                    lastActivity = DateTime.Now;

                    // fill char buffer by received bytes
                    byte[] RecByte = new byte[3500];
                    // Reads at most 3500 bytes per call. A multi-byte character cut at this
                    // boundary is decoded on its own with Encoding.Default.
                    int encSize = sok.Receive(RecByte);

                    // if highley data waiting...
                    if (encSize < 0)
                        Connected = false;

                    // without buffer lock we will lose information - trust me
                    lock (SyncBuf)
                    {
                        Buffer.Append(GetString(RecByte, 0, encSize));
                    }

                    // calling external parameter which passing number of just-received bytes.
                    if (UpdateBytesSending != null) UpdateBytesSending(encSize);

                    return true;
                }

            }
            catch
            {
                Connected = false;
            }
            return false;
        }

        /// <summary>
        /// converting byte to string by default encoding chaset
        /// </summary>
        /// <param name="in_">passing byte array to encode - input parameter</param>
        /// <param name="in_offset">passing starting encoded item</param>
        /// <param name="Length">bytes length to encode</param>
        /// <returns>enstring passed bytes</returns>

        public string GetString(byte[] in_, int in_offset, int Length)
        {
            return Encoding.Default.GetString(in_, in_offset, Length);
        }

        /// <summary>
        /// converting string to byte by default encoding charset
        /// </summary>
        /// <param name="in_">passing string to convert - input parameter</param>
        /// <returns>entered string converted into byte array representation</returns>
        public byte[] GetBytes(string in_)
        {
            return Encoding.Default.GetBytes(in_);
        }

        /// <summary>
        /// Just closing the socket
        /// </summary>
        public void CloseSocket()
        {
            try
            {
                // Connected is cleared before shutdown, so reader loops stop even when Shutdown or
                // Close throws.
                Connected = false;
                sok.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                sok.Close();
            }
            catch
            {
            }
        }
    }
}
