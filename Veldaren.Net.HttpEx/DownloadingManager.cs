/*
 * Runs HTTP tasks on a pool of worker threads: AddTask appends HttpTask objects to a shared queue,
 * the workers started by StartService take them one by one, follow redirects step by step through
 * MakeNextStep, and report the outcome through events. Plain http URLs go through a raw driver
 * whose parsed status decides success, redirect or failure, and a download task then fetches the
 * body again with HttpWebRequest; other schemes go through an HTTPS driver whose response body is
 * read at once. Results and redirect or before-download notices are queued in storedEvents and
 * handed to subscribers on one raiser thread, while the worker waits on the notice's waiter for
 * the cancel decision. StartService must run before anything is processed; StopService aborts the
 * workers and puts their unfinished tasks back in the queue, and the Pool setter grows or shrinks
 * the worker set on a separate thread.
 */
using System;
using System.Collections;
using System.Threading;
using System.Net;
using System.Text;
using System.IO;

namespace Veldaren.Net.HttpEx
{

    public sealed class DownloadingManager
    {
        #region Собственные эвенты
        
        /// <summary>
        /// Each public event keeps its subscribers in the matching _x_ event and puts a proxy
        /// handler on the matching _local_ event, which is what workers invoke. The proxy queues
        /// the argument in storedEvents, and the raiser thread later calls the _x_ subscribers, so
        /// user handlers run on that one thread and not on a worker.
        /// </summary>
        public event RedirectEventHandler OnRedirect
        {
            add
            {
                // The proxy is attached only while _local_OnRedirect is null, so adding several
                // handlers attaches it once; while nobody subscribes the event stays null, workers
                // skip the notice and the redirect is followed.
                if(_local_OnRedirect==null)
                {
                    _local_OnRedirect+=new RedirectEventHandler(_local_OnRedirectHandler);
                }
                _x_OnRedirect+=value;
            }
            remove
            {
                _x_OnRedirect-=value;
                // Once the last subscriber is gone the proxy is detached, so later redirects are
                // neither queued nor waited on. Removal works because a new delegate to the same
                // method on the same instance compares equal to the attached one.
                if(_x_OnRedirect==null)
                {
                    _local_OnRedirect-=new RedirectEventHandler(_local_OnRedirectHandler);
                }
            }
        }

        /// <summary>
        /// A worker raising this event blocks on the argument's waiter until the raiser thread has
        /// run the subscribers, so a handler can set cancel and stop the download before
        /// DownloadUrl runs.
        /// </summary>
        public event BeforeDownloadEventHandler OnBeforeDownload
        {
            add
            {
                if(_local_OnBeforeDownload==null)
                {
                    _local_OnBeforeDownload+=new BeforeDownloadEventHandler(_local_OnBeforeDownloadHandler);
                }
                _x_OnBeforeDownload+=value;
            }
            remove
            {
                _x_OnBeforeDownload-=value;
                if(_x_OnBeforeDownload==null)
                {
                    _local_OnBeforeDownload-=new BeforeDownloadEventHandler(_local_OnBeforeDownloadHandler);
                }
            }
        }

        /// <summary>
        /// Unlike redirect and before-download notices, the worker does not wait for this event; it
        /// goes on to its next task once the argument is queued.
        /// </summary>
        public event EndPointReachedEventHandler OnEndPointReached
        {
            add
            {
                if(_local_OnEndPointReached==null)
                {
                    _local_OnEndPointReached+=new EndPointReachedEventHandler(_local_OnEndPointReachedHandler);
                }
                _x_OnEndPointReached+=value;
            }
            remove
            {
                _x_OnEndPointReached-=value;
                if(_x_OnEndPointReached==null)
                {
                    _local_OnEndPointReached-=new EndPointReachedEventHandler(_local_OnEndPointReachedHandler);
                }
            }
        }
        
        /// <summary>
        /// Carries both success and failure of download tasks; succeed and errorInfo tell them
        /// apart. The worker does not wait for delivery.
        /// </summary>
        public event DownloadCompleteEventHandler OnDownloadComplete
        {
            add
            {
                if(_local_OnDownloadComplete==null)
                {
                    _local_OnDownloadComplete+=new DownloadCompleteEventHandler(_local_OnDownloadCompleteHandler);
                }
                _x_OnDownloadComplete+=value;
            }
            remove
            {
                _x_OnDownloadComplete-=value;
                if(_x_OnDownloadComplete==null)
                {
                    _local_OnDownloadComplete-=new DownloadCompleteEventHandler(_local_OnDownloadCompleteHandler);
                }
            }
        }

        /// <summary>
        /// Subscribers added through the public events; they are invoked only from the _local_Raise
        /// methods, which run on the raiser thread.
        /// </summary>
        private event RedirectEventHandler _x_OnRedirect;

        private event BeforeDownloadEventHandler _x_OnBeforeDownload;

        private event EndPointReachedEventHandler _x_OnEndPointReached;
        
        private event DownloadCompleteEventHandler _x_OnDownloadComplete;

        // Внутренние события-заместители

        private event RedirectEventHandler _local_OnRedirect;

        /// <summary>
        /// The _local_ events are the ones workers invoke; each is non-null only while its public
        /// event has subscribers.
        /// </summary>
        private event BeforeDownloadEventHandler _local_OnBeforeDownload;

        private event EndPointReachedEventHandler _local_OnEndPointReached;

        private event DownloadCompleteEventHandler _local_OnDownloadComplete;
        #endregion
                        
		#region Куча переменных
		
        // очередь заданий

        private volatile ArrayList taskQueue=new ArrayList();
        
        // массив работников

        private volatile ArrayList workArray=new ArrayList();

		// массив сожранных событий

		private volatile ArrayList storedEvents=new ArrayList();

        // размер пула
                
		private volatile int POOL=10;

        // предел числа переходов по редиректам (как у HttpWebRequest по умолчанию)

        private const int maxRedirections=50;

        // состояние менеджера
        
        private volatile ManagerState mgrState=ManagerState.Stopped;

        // Обьекты-синхронизаторы
        
        private volatile object queueOps="SYNC_FOR_QUEUE_OPS";

        /// <summary>
        /// Serializes StartService, StopService and PoolKeeperHandler, so a resize and a start or
        /// stop do not overlap.
        /// </summary>
        private volatile object mgrStateChgs="SYNC_FOR_STATE";

        /// <summary>
        /// Guards workArray. RunNextThread holds it until the new worker has read its index, and
        /// the code that adds, removes or flags contexts takes it as well.
        /// </summary>
        private volatile object wrkArrayOps="SYNC_FOR_WRK_ARRAY";

        /// <summary>
        /// Held for the whole of GetNextTask, so only one idle worker polls the queue at a time and
        /// the rest wait on this lock.
        /// </summary>
        private volatile object queueSizeInf="SYNC_FOR_QUEUE_GET_TASK";

		/// <summary>
		/// Guards storedEvents. The raiser thread holds it while subscribers run, so a worker
		/// queuing an event, Clear or StopService waits until a running handler returns.
		/// </summary>
		private volatile object eventsSyncro="SYNC_FOR_EVENTS_QUEUE";

        // Создаем нитяной-ватер-мастер

        private volatile AutoResetEvent taskGettinWaiter=new AutoResetEvent(false);

        // Создаем нитку-пулекипера

        private volatile Thread poolKeeper=null;

        // нитка-райзер

		private volatile Thread eventRaiser=null;

        // стоп события

		private volatile bool stopEvents=false;
        #endregion

        /// <summary>
        /// Creates no threads; tasks added before StartService stay queued until workers start.
        /// </summary>
        public DownloadingManager()
        {
        }

        #region Методы манагмента
			
        #region Start/Stop на entry-point сервиса        

        /// <summary>
        /// Starts POOL workers one after another and then the event raiser; a call while already
        /// started returns at once.
        /// </summary>
        public void StartService()
        {
            lock(mgrStateChgs)
            {
                if(mgrState==ManagerState.Started) return;

                // Останов пулекипера
            
                try
                {
                    // Ends a resize still running on the pool keeper thread before new workers are
                    // added. With no keeper the field is null and the exception from the call is
                    // swallowed.
                    poolKeeper.Interrupt();
                    poolKeeper.Abort();
                    poolKeeper=null;
                }
                catch{}
				
                // POOL is read once into qq. A zero or negative pool starts no workers, though the
                // manager is still marked Started.
                for(int qq=POOL,ii=0;ii<qq;ii++)
                {
                    RunNextThread();
                }

                mgrState=ManagerState.Started;

				// stopEvents must be false before the raiser starts, or Raizator would leave its
				// loop at once.
				stopEvents=false;
				eventRaiser=new Thread(new ThreadStart(Raizator));
				eventRaiser.Start();
            }
            GC.Collect();
        }
       
		/// <summary>
		/// Appends a fresh context at the end of workArray and starts a worker thread for it, then
		/// waits for that worker's handshake.
		/// </summary>
		private void RunNextThread()
		{
            lock(wrkArrayOps)
            {
                TaskContext taskCtx=new TaskContext();
                taskCtx.ctxState=ContextState.WaitingActivating;
                workArray.Add(taskCtx);
                
                Thread _thread=new Thread(new ThreadStart(DownloadingProcessor));
                _thread.Start();
                // The wait happens while wrkArrayOps is held: the worker takes workArray.Count-1
                // as its own index, so no context may be added or removed until it has read it.
                // The worker sets taskGettinWaiter right after, which releases this call and then
                // the lock.
                taskGettinWaiter.WaitOne();
            }
		}

        /// <summary>
        /// Stops event delivery first, then aborts the workers and returns each task that was in
        /// progress to the queue, so a later StartService can run them again.
        /// </summary>
        public void StopService()
        {
			eventRaiser=null;
			stopEvents=true;
			lock(eventsSyncro)
			{
				try
				{
					// Notices dropped here are not released through their waiters; the workers
					// blocked on them are aborted further down.
					storedEvents.Clear();
				}
				catch{}
			}
            lock(mgrStateChgs)
            {
                // Event delivery has already been stopped and the event list cleared even when the
                // manager was stopped before this call.
                if(mgrState==ManagerState.Stopped) return;

                // Останов пулекипера
            
                try
                {
                    poolKeeper.Interrupt();
                    poolKeeper.Abort();
                    poolKeeper=null;
                }
                catch{}

                lock(wrkArrayOps)
                {
                    foreach(TaskContext taskCtx in workArray)
                    {
                        try
                        {
                            // Each teardown step has its own try, so a null member or a failing
                            // Close or Abort does not stop the remaining steps or the re-queue.
                            taskCtx.ctxState=ContextState.NotAvailable;

                            // Обморачиваем

                            try
                            {
                                taskCtx.workers.wSock.Close();
                            }
                            catch{}
                            taskCtx.workers.wSock=null;

                            // Плющим запрос

                            try
                            {
                                taskCtx.workers.wRequest.Abort();
                            }
                            catch{}
                            taskCtx.workers.wRequest=null;

                            try
                            {
                                // The worker catches the ThreadAbortException without raising an
                                // error event, so the task's only trace is being put back in the
                                // queue below.
                                taskCtx.workers.wThread.Abort();
                            }
                            catch{}
                            taskCtx.workers.wThread=null;
                            
                            // Возвращаем задание в очередь
                            lock(taskQueue)
                            {
                                // realTask is the object the caller queued, not the per-run copy,
                                // so the caller's own task goes back in the queue.
                                if(taskCtx.realTask!=null)
                                {
                                    taskQueue.Add(taskCtx.realTask);
                                }
                            }
                            GC.Collect();
                        }
                        catch{}
                    }
                    // The list is emptied here because a worker's own removal from workArray does
                    // not run once it is aborted inside its loop.
                    workArray.Clear();
                }
                mgrState=ManagerState.Stopped;
            }
        }

        #endregion

        /// <summary>
        /// The bool from RemoveTaskFromQueue is dropped. Only tasks still waiting in the queue can
        /// be removed; one a worker has already taken is not affected.
        /// </summary>
        public void RemoveTask(HttpTask httpTask)
        {
            RemoveTaskFromQueue(httpTask);
        }
        
        // возвращает true если успех
        private bool RemoveTaskFromQueue(HttpTask httpTask)
        {
            // Matches by Id through the overloaded ==, and only the first occurrence is removed
            // when the same task was added twice.
            bool retValue=false;
            lock(queueOps)
            {
                try
                {
                    // Count is taken once; the loop breaks right after RemoveAt, so the shifted
                    // indexes are never read.
                    int queueLen=taskQueue.Count;
                    for(int ii=0;ii<queueLen;ii++)
                    {
                        if(httpTask==(HttpTask)taskQueue[ii])
                        {
                            taskQueue.RemoveAt(ii);
                            retValue=true;
                            break;
                        }
                    }
                }
                catch
                {
                    retValue=false;
                }
            }
			return(retValue);
        }

		/// <summary>
		/// Drops waiting tasks and undelivered events. Tasks already in progress continue: a
		/// worker waiting for a dropped redirect or before-download event is released.
		/// </summary>
		public void Clear()
		{
			ClearTaskQueue();
			lock(eventsSyncro)
			{
				try
				{
					foreach(object theEvent in storedEvents)
					{
						// A released worker finds cancel still false, because no handler ran, so
						// it follows the redirect or starts the download as if nobody had
						// subscribed.
						if(theEvent is RedirectEventArg) ((RedirectEventArg)theEvent).waiter.Set();
						else if(theEvent is BeforeDownloadEventArg) ((BeforeDownloadEventArg)theEvent).waiter.Set();
					}
					storedEvents.Clear();
				}
				catch{}
			}
		}
        
		private void ClearTaskQueue()
		{
			lock(queueOps)
			{
				try
				{
					taskQueue.Clear();
				}
				catch{}
			}
		}
        /// <summary>
        /// No state check: tasks added while stopped wait in the queue, and the same object may be
        /// queued more than once.
        /// </summary>
        public void AddTask(HttpTask httpTask)
        {
            lock(queueOps)
            {
                taskQueue.Add(httpTask);
            }
        }

        /// <summary>
        /// Setting the value only stores it and starts PoolKeeperHandler on its own thread, so the
        /// call returns before workers are added or flagged. While stopped the keeper changes
        /// nothing and the next StartService uses the new size.
        /// </summary>
        public int Pool
        {
            get
            {
                return(POOL);
            }
            set
            {
                POOL=value;
                ThreadStart pkh=new ThreadStart(PoolKeeperHandler);
                Thread keeper=new Thread(pkh);
                keeper.Start();
                keeper=null;
                pkh=null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Workers set Processing once after their handshake and do not set it back between tasks,
        /// so this counts started workers, idle ones waiting in GetNextTask included, and leaves
        /// out those flagged NotAvailable.
        /// </summary>
        public int CountActive
        {
            get
            {
                int retValue=0;
                lock(wrkArrayOps)
                {
                    try
                    {
                        int wrkArrayLen=workArray.Count;
                        for(int ii=0;ii<wrkArrayLen;ii++)
                        {
                            try
                            {
                                if(((TaskContext)workArray[ii]).ctxState==ContextState.Processing) retValue++;
                            }
                            catch{}
                        }
                    }
                    catch{}
                }
                return(retValue);
            }
        }
        
        /// <summary>
        /// Read without queueOps, so the value can be stale by the time the caller uses it.
        /// </summary>
        public int TaskQueueLength
        {
            get
            {
                return(taskQueue.Count);
            }
        }
        #endregion

        #region Методы реализации

		// Райзер событий

		private void Raizator()
		{
			// Polls every 10 ms and delivers at most one stored event per pass, so events go out
			// one at a time, oldest first, on this thread only.
			while(stopEvents==false)
			{
				Thread.Sleep(10);
				// This first check is made without the lock so empty passes do not take it.
				if(storedEvents.Count>0)
				{
					lock(eventsSyncro)
					{
						// Clear or StopService may have emptied the list since the count above.
						if(storedEvents.Count==0) continue;
						object theEvent=storedEvents[0];
						storedEvents.RemoveAt(0);
						
						// Each argument type goes to its raiser; the redirect and before-download
						// raisers also set the waiter that releases the worker.
						if(theEvent is DownloadCompleteEventArg)
						{
							_local_RaiseDownloadComplete((DownloadCompleteEventArg)theEvent);
						}
						else if(theEvent is EndPointReachedEventArg)
						{
							_local_RaiseEndPointReached((EndPointReachedEventArg)theEvent);
						}
						else if(theEvent is BeforeDownloadEventArg)
						{
							_local_RaiseBeforeDownload((BeforeDownloadEventArg)theEvent);
						}
						else if(theEvent is RedirectEventArg)
						{
							_local_RaiseRedirect((RedirectEventArg)theEvent);
						}
					}
				}
			}
		}


		#region Хэндлеры-заместители

		/// <summary>
		/// Runs on the worker thread: queues the notice and blocks until the raiser thread, or
		/// Clear, sets the waiter; MakeNextStep then reads the cancel flag the subscribers may have
		/// set.
		/// </summary>
		private void _local_OnRedirectHandler(object sender,RedirectEventArg e)
		{
			lock(eventsSyncro)
			{
				storedEvents.Add(e);
			}
			e.waiter.WaitOne();
		}

		private void _local_OnBeforeDownloadHandler(object sender,BeforeDownloadEventArg e)
		{
			lock(eventsSyncro)
			{
				storedEvents.Add(e);
			}
			// Same pattern as the redirect proxy, so ProcessLastStep sees a cancel set by
			// subscribers.
			e.waiter.WaitOne();
		}
        
		/// <summary>
		/// Queued only; the worker carries on at once.
		/// </summary>
		private void _local_OnEndPointReachedHandler(object sender,EndPointReachedEventArg e)
		{
			lock(eventsSyncro)
			{
				storedEvents.Add(e);
			}
		}

		private void _local_OnDownloadCompleteHandler(object sender,DownloadCompleteEventArg e)
		{
			lock(eventsSyncro)
			{
				storedEvents.Add(e);
			}
		}
		#endregion
		
		#region Хэндлеры-райзеры

		/// <summary>
		/// Runs on the raiser thread while eventsSyncro is held.
		/// </summary>
		private void _local_RaiseRedirect(RedirectEventArg e)
		{
			if(_x_OnRedirect!=null) _x_OnRedirect(this,e);
			// Set comes after the subscribers, so the worker resumes only once they have returned
			// and cancel holds their decision.
			e.waiter.Set();
		}

		private void _local_RaiseBeforeDownload(BeforeDownloadEventArg e)
		{
			if(_x_OnBeforeDownload!=null) _x_OnBeforeDownload(this,e);
			e.waiter.Set();
		}

		private void _local_RaiseEndPointReached(EndPointReachedEventArg e)
		{
			// No waiter: the worker did not block for this event.
			if(_x_OnEndPointReached!=null) _x_OnEndPointReached(this,e);
		}

		private void _local_RaiseDownloadComplete(DownloadCompleteEventArg e)
		{
			if(_x_OnDownloadComplete!=null) _x_OnDownloadComplete(this,e);
		}
		#endregion

        // Мейн-цикл нитей        
       
        private void DownloadingProcessor()
        {
            // The ThreadAbortException from StopService ends the worker silently. A task's own
            // exception is reported by the catch around the task below.
            try
            {
                // Зажигаем индекс работника и бежим к месту работы

                int workerIndex=workArray.Count-1;
                // Valid only because RunNextThread holds wrkArrayOps until the handshake below, so
                // the last context in workArray is the one created for this thread.
                TaskContext taskCtx=(TaskContext)workArray[workerIndex];

                // Засекаем себя в пуле и устанавливаем себе технологическую информацию
                taskCtx.ctxState=ContextState.Idle;
                    
                // Releases RunNextThread, which then drops wrkArrayOps.
                taskGettinWaiter.Set();

                // Теперь просто кидаем в бой - до конца работы или команд сверху всякой

                taskCtx.ctxState=ContextState.Processing;
                // Recorded so StopService can abort this thread.
                taskCtx.workers.wThread=Thread.CurrentThread;

                while(true)
                {
					// A 10 ms pause per task, on top of the 100 ms polls in GetNextTask.
					Thread.Sleep(10);	// Дадим остальным порулить а то совсем нехорошо!!!!!!!!
                    // NotAvailable is checked only here, between tasks: a worker flagged while it
                    // waits in GetNextTask first takes and finishes one more task.
                    if(taskCtx.ctxState==ContextState.NotAvailable) break;

                    // Null when the queue was emptied between GetNextTask's count check and its
                    // take; such a pass matches neither branch below and raises nothing.
                    taskCtx.realTask=GetNextTask();

                    // A new list per task, so a list already handed to an event argument is not
                    // changed by later tasks.
                    taskCtx.tracePath=new ArrayList();

                    try
                    {
                        // A task of any other type is dropped without an event.
                        if(taskCtx.realTask is HttpFindEndPointTask)
                        {
                            ProcessFindingTask(taskCtx);
                        }
                        else if(taskCtx.realTask is HttpDownloadResourceTask)
                        {
                            ProcessDownloadingTask(taskCtx);
                        }
                    }
                    catch(ThreadAbortException)
                    {
                        // StopService re-queues the task; the abort goes on at the end of this block.
                    }
                    catch
                    {
                        // Any other exception fails this task with no HTTP code, and the worker goes
                        // on with the next one.
                        ErrorInfo erInfo=new ErrorInfo();
                        erInfo.errorType=ErrorType.FailedHttpLevel;
                        erInfo.httpCode=HttpStatusCode.Unused;

                        RaiseError(taskCtx,erInfo);
                    }
                
                    // Per-task state is cleared so the next task starts clean and StopService
                    // finds no task to re-queue for an idle worker.
                    taskCtx.currentTask=null;
                    taskCtx.realTask=null;
                    taskCtx.tracePath=null;
                    taskCtx.workers.wRequest=null;
                    taskCtx.workers.wSock=null;

                    GC.Collect();
                }

                // Кончил дело - гуляй смело!

                lock(wrkArrayOps)
                {
                    // Очищаем контекст и освобождаем его
                    workArray.Remove(taskCtx);
                }

                // Обнуляем чтобы быстрее уходили

                taskCtx.workers.wRequest=null;
                taskCtx.workers.wSock=null;
                taskCtx.workers.wThread=null;
        
                GC.Collect();
            }
            catch{}
        }
        // Метод занимающийся обработкой HttpGetEndPoint-заданий

        private void ProcessFindingTask(TaskContext taskCtx)
        {
            // Only HttpEndPoint_X end points are handled; any other end point leaves the task
            // without a request and without an event.
            if(taskCtx.realTask.EndPoint is HttpEndPoint_X)
            {
                // Назначаем текущее задание

                taskCtx.currentTask=new HttpFindEndPointTask(taskCtx.realTask);

                // Назначам параметры задания                
                         
                taskCtx.currentTask.EndPoint=taskCtx.realTask.EndPoint;
                
                // Назначаем параметра Timeout
                
                taskCtx.currentTask.Timeout=taskCtx.realTask.Timeout;

                // Поехали             

                MakeNextStep(taskCtx);
            }
        }

        /// <summary>
        /// Метод периодически вызывается из тех методов которым надо сделать транзакцию
        /// http-уровня. Инспекция состояния объекта http-task-endpoint, установка матчасти
        /// под что-то определенное, и запуск очередной http-транзакции устанавливающей 
        /// объект http-task-endpoint в очередное состояние
        /// </summary>

        private void MakeNextStep(TaskContext taskCtx)
        {
            // Each pass appends one URL, so tracePath.Count is the number of steps taken for this
            // task; the redirect limit below counts these entries.
            IUriCracker urlKu=taskCtx.realTask.EndPoint.Url;
            taskCtx.tracePath.Add(urlKu.Uri.AbsoluteUri);

            // Проверяем и шаг-э-вперед

            HttpEndPoint_X EP=(HttpEndPoint_X)(taskCtx.currentTask.EndPoint);

            string customUserAgent=null;

            try
            {
                // If Headers is null the call throws and the agent stays null. This value goes
                // only to the plain HTTP driver.
                customUserAgent=EP.Headers.Get("Agent");
            }
            catch{}

            RawHttpDriver rhDriver=new RawHttpDriver(taskCtx);
            rhDriver.Agent=customUserAgent;

            // partOk stays false unless a driver call succeeds, which includes a method other than
            // Get or Post; that case ends as a TCP-level error below.
            bool partOk=false;
            RawHttpsDriver rHttpsDriver=null;
            
            // Собственно, в случае простого GET-запроса под grace-of-god

            if(EP.TaskMethod==HttpTaskMethod.Get)
            {            
                // Only the exact scheme http goes to the raw driver; every other scheme goes to
                // RawHttpsDriver.
                if(EP.Url.Scheme=="http")
                {
                    if(rhDriver.MakeGetRequest((UriCracker3)(EP.Url)))
                    {
                        partOk=true;
                    }
                    else
                    {
                        partOk=false;
                    }
                }
                else
                {
                    rHttpsDriver=new RawHttpsDriver();
                    partOk=rHttpsDriver.MakeGetRequest(taskCtx);
                }
            }
            
            // Собственно, в случае простого POST-запроса под grace-of-god

            if(EP.TaskMethod==HttpTaskMethod.Post)
            {            
                if(EP.Url.Scheme=="http")
                {
                    if(rhDriver.MakePostRequest((UriCracker3)(EP.Url)))
                    {
                        partOk=true;
                    }
                    else
                    {
                        partOk=false;
                    }
                }
                else
                {
                    rHttpsDriver=new RawHttpsDriver();
                    partOk=rHttpsDriver.MakePostRequest(taskCtx);
                }
            }
            
            RawHttpResponseParser rhParser=null;

            // rhParser is taken from the plain driver even on the HTTPS path, but each test below
            // consults it only when rHttpsDriver is null.
            if(partOk)
            {
                // Инициализируем парсер разобранным массивом - всякие там header-ы...
                rhParser=rhDriver.Parser;

                // Получен не HTTP-ответ
                
                if(rHttpsDriver==null && rhParser.IsHttpResponse()==false)
                {
                    // A reply that is not HTTP ends the task with no status code.
                    ErrorInfo erInfo=new ErrorInfo();
                    erInfo.errorType=ErrorType.FailedHttpLevel;
                    erInfo.httpCode=HttpStatusCode.Unused;

                    RaiseError(taskCtx,erInfo);

                    return;
                }

                // Срачаем страницу в ее кирпичном обличии
                if(rHttpsDriver==null && rhParser.IsSucceed() || rHttpsDriver!=null && rHttpsDriver.IsSucceed())
                {
                    // Заворачиваем параметры поудобнее
                    string datArr=null;
                    // This branch is taken when the plain parser or the HTTPS driver reports
                    // success, since && binds tighter than ||. On the plain path datArr stays null
                    // and clen -1, which later makes DownloadUrl fetch the body with a new
                    // request; on the HTTPS path the body is read here.
                    int clen=-1;
                    string ctype=null;

                    if(rHttpsDriver!=null)
                    {
                        // ContentLength is -1 when the response has no length, and the cast passes
                        // that through.
                        clen=(int)(rHttpsDriver.webResp.ContentLength);
                        ctype=rHttpsDriver.webResp.ContentType;
                        datArr=GetPage(rHttpsDriver.webResp);
                        try
                        {
                            rHttpsDriver.webResp.Close();
                        }
                        catch{}
                    }
                    // Example: a plain http download answered with success reaches ProcessLastStep
                    // with (null, -1, null), and DownloadUrl_Get then requests the current URL
                    // again to get the body.
                    ProcessLastStep(taskCtx,datArr,clen,ctype);
                    return;
                }				
            
                // Нормальное описание и объяснение смотреть ТУТ  : // http://www.w3.org/Protocols/rfc2616/rfc2616-sec10.html

                // Редирект !

                if(rHttpsDriver==null && rhParser.IsRedirected() || rHttpsDriver!=null && rHttpsDriver.IsRedirected())
                {
                    // tracePath already holds this step's URL, so its count is the number of
                    // steps; with the limit of 50 the redirects of the first 50 steps are followed
                    // and a redirect on step 51 fails with Conflict.
                    if(taskCtx.tracePath.Count>maxRedirections)
                    {
                        try
                        {
                            // On the plain path rHttpsDriver is null and the exception from this
                            // line is swallowed, so the same line serves both paths; the later
                            // Close calls work the same way.
                            rHttpsDriver.webResp.Close();
                        }
                        catch{}

                        ErrorInfo erInfo=new ErrorInfo();
                        erInfo.errorType=ErrorType.FailedHttpLevel;
                        erInfo.httpCode=HttpStatusCode.Conflict;

                        RaiseError(taskCtx,erInfo);

                        return;
                    }

                    // cancel starts false and is read after the notice returns; with no redirect
                    // subscribers the notice is skipped and the redirect is followed.
                    RedirectEventArg redirEventArg=new RedirectEventArg();
                    redirEventArg.cancel=false;                
                    redirEventArg.realTask=taskCtx.realTask;
                    redirEventArg.currentTask=taskCtx.currentTask;

                    if(rHttpsDriver==null)
                    {
                        // Вычисляем куда лезть

                        try
                        {
                            // Location is resolved against the current URL, so a relative path
                            // works as well as an absolute URL; a value that cannot be resolved
                            // fails the task with Conflict.
                            redirEventArg.Url=new Uri(taskCtx.currentTask.EndPoint.Url.Uri,rhParser.Location).AbsoluteUri;
                        }
						catch
						{
							ErrorInfo erInfo=new ErrorInfo();
							erInfo.errorType=ErrorType.FailedHttpLevel;
							erInfo.httpCode=HttpStatusCode.Conflict;

							RaiseError(taskCtx,erInfo);

							return;
						}
                    }
                    else
                    {
                        try
                        {
                            try
                            {
                                bool relativeLocation=false;
                                try
                                {
                                    // Parsing alone decides the branch: a Location that does not
                                    // parse as an absolute URI is treated as relative.
                                    new Uri(rHttpsDriver.webResp.Headers["Location"]);
                                    relativeLocation=false;
                                }
                                catch
                                {
                                    relativeLocation=true;
                                }

                                if(relativeLocation)
                                {
                                    // Пришел неполный URL для редиректа , он представлен как (в некоторых случаях) : /D/... , ...., D/... , /.. , ..
                                    // It is resolved against the current URL, as on the plain HTTP path.

                                    redirEventArg.Url=new Uri(taskCtx.currentTask.EndPoint.Url.Uri,rHttpsDriver.webResp.Headers["Location"]).AbsoluteUri;
                                }
                                else
                                {
									redirEventArg.Url=rHttpsDriver.webResp.Headers["Location"];
                                }
                            }
                            catch(System.Exception)
                            {
                            }
                        }
                        catch
                        {
							ErrorInfo erInfo=new ErrorInfo();
							erInfo.errorType=ErrorType.FailedHttpLevel;
							erInfo.httpCode=HttpStatusCode.Conflict;

							RaiseError(taskCtx,erInfo);

							return;
						}
                    }

					// Blocks this worker until the raiser thread has run the redirect subscribers
					// or Clear has released the notice.
					if(_local_OnRedirect!=null) _local_OnRedirect(this,redirEventArg);
                
                    // Посмотрим на прихват автоматической реакции от хозяина

                    if(redirEventArg.cancel==false)
                    {
						// The end point gets the new URL and its method is forced to Get, so a
						// POST answered with a redirect is finished as a GET and DownloadUrl later
						// picks DownloadUrl_Get. Any exception here fails the task with Conflict.
						try
						{
							// Обновляем url

							taskCtx.currentTask.EndPoint.Url=new UriCracker3(redirEventArg.Url);

							// Перестарховочно!!! ХЗ еще - может и конец придет методом HEAD ...

							((HttpEndPoint_X)(taskCtx.currentTask.EndPoint)).TaskMethod=HttpTaskMethod.Get;
                            
							try
							{
								rHttpsDriver.webResp.Close();
							}
							catch{}
                        }
                        catch
                        {
							ErrorInfo erInfo=new ErrorInfo();
							erInfo.errorType=ErrorType.FailedHttpLevel;
							erInfo.httpCode=HttpStatusCode.Conflict;
							RaiseError(taskCtx,erInfo);
							return;
						}
                        
						// Recursion: each level adds one tracePath entry, so the limit check above
						// bounds the depth.
						MakeNextStep(taskCtx);
                    }
                
                    // A cancelled redirect ends the step here with no event raised.
                    return;
                }

                // Any other status (neither success nor redirect) fails the task with its code.
                ErrorInfo errInfo=new ErrorInfo();
                errInfo.errorType=ErrorType.FailedHttpLevel;
                // The code comes from the parser on the plain path and from the HTTPS response
                // otherwise.
                errInfo.httpCode=rHttpsDriver==null ? rhParser.HttpCode : rHttpsDriver.webResp.StatusCode;

                try
                {
                    rHttpsDriver.webResp.Close();
                }
                catch{}

                RaiseError(taskCtx,errInfo);
            }
            else
            {
                // No response to inspect: the driver call failed or the method was neither Get nor
                // Post. No httpCode is assigned here.
                ErrorInfo erInfo=new ErrorInfo();
                erInfo.errorType=ErrorType.FailedTcpLevel;

                RaiseError(taskCtx,erInfo);
            }
        }

        /// <summary>
        /// Reads the whole body into one string with Encoding.Default, 256 characters at a time. A
        /// read failure is not caught here; it reaches the catch in DownloadingProcessor and fails
        /// the task with no HTTP code.
        /// </summary>
        private string GetPage(HttpWebResponse webResp)
        {
            // An empty body yields an empty string, not null, so DownloadUrl reports it as the
            // result instead of making a new request.
            string fstack="";
		
            Stream stream = webResp.GetResponseStream(); 
            
            StreamReader streamReader=new StreamReader(stream,System.Text.Encoding.Default);
            
            char []cbuff=new char[256];
            int readed=streamReader.Read(cbuff,0,256);

            while(readed>0)
            {
                string recPart=new string(cbuff,0,readed);
                fstack+=recPart;

                readed=streamReader.Read(cbuff,0,256);

                recPart=null;
            }

            try
            {
                streamReader.Close();
            }
            catch{}
            return(fstack);
        }
		
        // Окончательная обработка в случае нормального выполнения задания		
        
        private void ProcessLastStep(TaskContext taskCtx,string pageData,int cLen,string cType)
        {
            // The branch follows currentTask's type. A find task succeeds as soon as the end point
            // answers with success; the page values are not passed on.
            if(taskCtx.currentTask is HttpFindEndPointTask)
            {
                RaiseSucceed(taskCtx,0,null,null);
            }
            else if(taskCtx.currentTask is HttpDownloadResourceTask)
            {					                
                // Перед миканьем заморачиваемся пробегом по эвенту 
        
                BeforeDownloadEventArg befDownlEvArg=new BeforeDownloadEventArg();
                befDownlEvArg.cancel=false;
                befDownlEvArg.Url=taskCtx.currentTask.EndPoint.Url.Uri.AbsoluteUri;
                befDownlEvArg.currentTask=(HttpDownloadResourceTask)taskCtx.currentTask;
                befDownlEvArg.realTask=(HttpDownloadResourceTask)taskCtx.realTask;

                // Blocks until the raiser thread has run the before-download subscribers, so they
                // see the URL reached after all redirects and can cancel.
                if(_local_OnBeforeDownload!=null) _local_OnBeforeDownload(this,befDownlEvArg);
                

                // A cancelled download ends the task with no DownloadComplete event.
                if(befDownlEvArg.cancel==false)
                {
                    DownloadUrl(taskCtx,pageData,cLen,cType);
                }
            }
        }

        // Метод заворачивающий тот или иной объект запроса 

        private void DownloadUrl(TaskContext taskCtx,string pageData,int cLen,string cType)
        {
            // Only Get and Post reach this point, and a redirect has already turned Post into Get.
            if(((HttpEndPoint_X)(taskCtx.currentTask.EndPoint)).TaskMethod==HttpTaskMethod.Get)
            {
                DownloadUrl_Get(taskCtx,pageData,cLen,cType);
            }
            else
            {
                DownloadUrl_Post(taskCtx,pageData,cLen,cType);
            }
        }

        private void DownloadUrl_Post(TaskContext taskCtx,string pageData,int icLen,string icType)
        {        
            // pageData is non-null only when the HTTPS driver already read the body, so that body
            // is reported without a second request; an empty body counts as data.
            if(pageData!=null)
            {
                RaiseSucceed(taskCtx,icLen,icType,pageData);
            } 
            else
            { 
                // Обычный POST-запрос

                HttpWebResponse webResp=null;

                try
                {
                    HttpWebRequest webReq=(HttpWebRequest)WebRequest.Create(taskCtx.currentTask.EndPoint.Url.getServerModuleName());

                    // Recorded so StopService can abort the request while it runs.
                    taskCtx.workers.wRequest=webReq;

                    // Конфигурим
                    webReq.Timeout=taskCtx.currentTask.Timeout;
                    webReq.Method="POST";
                    webReq.ContentType = "application/x-www-form-urlencoded";
                        
                    // Добавим информацию о юзерагенте и стрингу сдачи
                    WebHeaderCollection webHeaders=taskCtx.realTask.EndPoint.Headers;
                    // Only User-Agent and Referer are copied from the real task's headers, through
                    // the request properties that HttpWebRequest requires for these restricted
                    // headers.
                    if(webHeaders!=null)
                    {
                        string webHeaderParam=webHeaders.Get("User-Agent");
                        if(webHeaderParam!=null && webHeaderParam.Length>0) webReq.UserAgent=webHeaderParam;

                        webHeaderParam=webHeaders.Get("Referer");
                        if(webHeaderParam!=null && webHeaderParam.Length>0) webReq.Referer=webHeaderParam;
                    }

                    byte []trnBuffer=taskCtx.currentTask.EndPoint.Url.getBytesPOST();
                    // ContentLength matches the bytes written below.
                    webReq.ContentLength=trnBuffer.Length;
                    webReq.Accept="image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-shockwave-flash, */*";

                    Stream requestStream=webReq.GetRequestStream();

                    requestStream.Write(trnBuffer,0,trnBuffer.Length);
                    requestStream.Close();

                    // Шибонем - и получим ответ . Не иначе!
                    webResp=(HttpWebResponse)webReq.GetResponse();

                    Stream responseStream=webResp.GetResponseStream();

                    // Обернем в созревший и засохший ридер  с выбранной кодировкой
                    StreamReader responseReader=new StreamReader(responseStream,System.Text.Encoding.Default);

                    char []buff=new char[256];

                    int bytesCnt=responseReader.Read(buff,0,256);

                    string respString=string.Empty;

                    while(bytesCnt>0)
                    {
                        string temp=new string(buff,0,bytesCnt);
                        respString+=temp;

                        bytesCnt=responseReader.Read(buff,0,256);

                        temp=null;
                    }

                    string cType=webResp.ContentType;
                    // -1 when the response carries no length.
                    int cLenT=(int)webResp.ContentLength;
                    
                    try
                    {
                        webResp.Close();
                
                        responseReader.Close();
                    }
                    catch{}
                
                    // raise succeed
                    RaiseSucceed(taskCtx,cLenT,cType,respString);
                }
                catch
                {				
                    // ERROR - MALECH
                    ErrorInfo erInfo=new ErrorInfo();
                    erInfo.errorType=ErrorType.FailedHttpLevel;

                    // GetResponse throws WebException for error statuses, so in that case webResp
                    // is still null, reading StatusCode throws, and the code falls back to Unused;
                    // a real status is kept only when the failure comes after the response was
                    // obtained.
                    try
                    {
                        erInfo.httpCode=webResp.StatusCode;
                    }
                    catch
                    {
                        erInfo.httpCode=HttpStatusCode.Unused;
                    }

                    RaiseError(taskCtx,erInfo);
                }
            } 
        }

        /// <summary>
        /// Same flow as DownloadUrl_Post for a GET; besides User-Agent and Referer it also copies
        /// the Cookie header from the real task.
        /// </summary>
        private void DownloadUrl_Get(TaskContext taskCtx,string pageData,int icLen,string icType)
        {        
            if(pageData!=null)
            {
                RaiseSucceed(taskCtx,icLen,icType,pageData);
            } 
            else
            { 
                // Обычный GET-запрос

                HttpWebResponse webResp=null;

                try
                {
                    // Uses the current URL, which after redirects is the last one followed. The real
                    // task shares this end point, so its URL has moved on too.
                    HttpWebRequest webReq=(HttpWebRequest)WebRequest.Create(taskCtx.currentTask.EndPoint.Url.Uri.AbsoluteUri);
                    // Recorded so StopService can abort the request while it runs.
                    taskCtx.workers.wRequest=webReq;

                    // Конфигурим
                    webReq.Timeout=taskCtx.currentTask.Timeout;

                    // Добавим информацию о юзерагенте - если она задана - и варез-файлики
                    WebHeaderCollection webHeaders=taskCtx.realTask.EndPoint.Headers;
                    if(webHeaders!=null)
                    {
                        string webHeaderParam=webHeaders.Get("User-Agent");
                        if(webHeaderParam!=null && webHeaderParam.Length>0) webReq.UserAgent=webHeaderParam;

                        webHeaderParam=webHeaders.Get("Referer");
                        if(webHeaderParam!=null && webHeaderParam.Length>0) webReq.Referer=webHeaderParam;

                        // файлики - они самые
                        webReq.Headers["Cookie"]=webHeaders["Cookie"];
                    }

                    webReq.Accept="image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-shockwave-flash, */*";

                    // Шибонем - и получим ответ . Не иначе!
                    webResp=(HttpWebResponse)webReq.GetResponse();

                    Stream responseStream=webResp.GetResponseStream();

                    // Обернем в созревший и засохший ридер  с выбранной кодировкой
                    StreamReader responseReader=new StreamReader(responseStream,System.Text.Encoding.Default);

                    char []buff=new char[256];

                    int bytesCnt=responseReader.Read(buff,0,256);

                    string respString=string.Empty;

                    while(bytesCnt>0)
                    {
                        string temp=new string(buff,0,bytesCnt);
                        respString+=temp;

                        bytesCnt=responseReader.Read(buff,0,256);

                        temp=null;
                    }

                    string cType=webResp.ContentType;
                    int cLenT=(int)webResp.ContentLength;
                    
                    try
                    {
                        webResp.Close();
                
                        responseReader.Close();
                    }
                    catch{}
                
                    // raise succeed
                    RaiseSucceed(taskCtx,cLenT,cType,respString);
                }
                catch
                {				
                    // ERROR - MALECH
                    ErrorInfo erInfo=new ErrorInfo();
                    erInfo.errorType=ErrorType.FailedHttpLevel;

                    try
                    {
                        // As in DownloadUrl_Post, an error status thrown by GetResponse leaves
                        // webResp null, so the code is Unused.
                        erInfo.httpCode=webResp.StatusCode;
                    }
                    catch
                    {
                        erInfo.httpCode=HttpStatusCode.Unused;
                    }

                    RaiseError(taskCtx,erInfo);
                }
            }
        }

        // Метод занимающийся обработкой HttpDownloadResource-заданий
        private void ProcessDownloadingTask(TaskContext taskCtx)
        {
            // Same setup as ProcessFindingTask, but with a download copy, so ProcessLastStep and
            // RaiseSucceed take their download branches.
            if(taskCtx.realTask.EndPoint is HttpEndPoint_X)
            {
                // Назначаем текущее задание

                taskCtx.currentTask=new HttpDownloadResourceTask(taskCtx.realTask);

                // Назначам параметры задания                
                         
                taskCtx.currentTask.EndPoint=taskCtx.realTask.EndPoint;
                
                // Назначаем параметра Timeout
                
                taskCtx.currentTask.Timeout=taskCtx.realTask.Timeout;

                // Поехали             

                MakeNextStep(taskCtx);
            }
        }

        /// <summary>
        /// Blocks until the queue has a task. queueOps is taken only for the take itself, so
        /// AddTask is not held up while a worker polls.
        /// </summary>
        private HttpTask GetNextTask()
        {
            HttpTask retValue=null;

            // Запираем блок выборки - что вы хотите - процессор жрал лишнее

            lock(queueSizeInf)
            {

                // Ждем пока в очереди появится задание, иначе процессор съедим на пустом опросе

                int chkTasks=-1;

                // The sleep runs even when a task is already there, so each take costs at least
                // 100 ms; ten queued tasks therefore go out at most one per 100 ms across the
                // whole pool.
                do
                {
                    chkTasks=taskQueue.Count;
                    Thread.Sleep(100);  // Иначе процик сожрем!
                }
                while(chkTasks<=0);

                // Емкость задачи будет не ноль - делаем запрос - выталкиваем следующий запрос

                lock(queueOps)
                {
                    try
                    {
                        // If RemoveTask or Clear emptied the queue after the count check, the
                        // index fails, the exception is swallowed and null is returned.
                        retValue=(HttpTask)(taskQueue[0]);
                        taskQueue.RemoveAt(0);
                    }
                    catch{}
                }
            }

            return(retValue);
        }

        // Обработчик пула

        private void PoolKeeperHandler()
        {
            // Runs on its own thread for each Pool assignment and brings workArray to POOL
            // contexts.
            try
            {
                // Stored so StartService and StopService can abort a resize that is still running.
                poolKeeper=Thread.CurrentThread;
                lock(mgrStateChgs)
                {           
                    if(mgrState==ManagerState.Stopped) return;
                
                    // Counts every context, including ones already flagged NotAvailable whose
                    // workers have not yet left, so a later resize counts them as live.
                    int curPool=workArray.Count;
                    int newPool=POOL;
                    if(curPool<newPool)
                    {
                        // Надо добавлять ворков пока число не совпадет  с новым пулом
                        for(int ii=0;ii<newPool-curPool;ii++)
                        {            
                            // Each new worker is appended at the end, after the same handshake as
                            // in StartService.
                            RunNextThread();
                        } 
                    }
                    else if(curPool>newPool)
                    {
                        lock(wrkArrayOps)
                        {
                            // Лишним работникам выставляем признак завершения

                            curPool=curPool-1;
                            // Both counts become last indexes. Example: 10 contexts and POOL 7
                            // give indexes 9 down to 7, three contexts flagged; POOL 0 gives 9
                            // down to 0, all flagged. Flagged workers leave at their next check
                            // between tasks.
                            newPool=newPool-1;
                            for(int ii=curPool;ii>newPool;ii--)
                            {
                                try
                                {
                                    ((TaskContext)(workArray[ii])).ctxState=ContextState.NotAvailable;
                                }
                                catch{}
                            }
                        }
                    }
                }
                poolKeeper=null;
            }
            catch{}
        }

        /// <summary>
        /// Chooses the event by the real task's type; cLen, cType and Data are used only for
        /// downloads. With no subscriber the proxy event is null and nothing is queued.
        /// </summary>
        private void RaiseSucceed(TaskContext taskCtx,int cLen,string cType,string Data)
        {
            // Проверяем корректность типа !

            if(taskCtx.realTask is HttpDownloadResourceTask)
            {
                DownloadCompleteEventArg dwldCmpltEArg=new DownloadCompleteEventArg();
                dwldCmpltEArg.realTask=(HttpDownloadResourceTask)taskCtx.realTask;
                dwldCmpltEArg.currentTask=(HttpDownloadResourceTask)taskCtx.currentTask;
                dwldCmpltEArg.succeed=true;
                // The worker gives the context a new list for its next task, so the list this
                // argument holds is not changed afterwards.
                dwldCmpltEArg.tracePath=taskCtx.tracePath;
                
                // Конструируем нужный объект ResourceInfo
                dwldCmpltEArg.resInfo=new ResourceInfo();
				dwldCmpltEArg.resInfo.contenLength=cLen;
				dwldCmpltEArg.resInfo.contentType=cType;

                dwldCmpltEArg.data=Data;

                if(_local_OnDownloadComplete!=null) _local_OnDownloadComplete(this,dwldCmpltEArg);            
            }
            else if(taskCtx.realTask is HttpFindEndPointTask)
            {
                EndPointReachedEventArg epReachArg=new EndPointReachedEventArg();
                epReachArg.succeed=true;
                epReachArg.tracePath=taskCtx.tracePath;
                epReachArg.realTask=(HttpFindEndPointTask)taskCtx.realTask;
                epReachArg.currentTask=(HttpFindEndPointTask)taskCtx.currentTask;

                if(_local_OnEndPointReached!=null) _local_OnEndPointReached(this,epReachArg);
            }
        }

        /// <summary>
        /// Mirrors RaiseSucceed with succeed false and erInfo attached; a task of neither type, or
        /// one without subscribers, raises nothing.
        /// </summary>
        private void RaiseError(TaskContext taskCtx,ErrorInfo erInfo)
        {
			// Проверяем корректность типа !
            
            if(taskCtx.realTask is HttpDownloadResourceTask)
            {
                DownloadCompleteEventArg dwldCmpltEArg=new DownloadCompleteEventArg();
                dwldCmpltEArg.realTask=(HttpDownloadResourceTask)taskCtx.realTask;
                dwldCmpltEArg.currentTask=(HttpDownloadResourceTask)taskCtx.currentTask;
                dwldCmpltEArg.succeed=false;
                dwldCmpltEArg.tracePath=taskCtx.tracePath;
                dwldCmpltEArg.errorInfo=erInfo;

                if(_local_OnDownloadComplete!=null) _local_OnDownloadComplete(this,dwldCmpltEArg);            
            }
            else if(taskCtx.realTask is HttpFindEndPointTask)
            {
                EndPointReachedEventArg epReachArg=new EndPointReachedEventArg();
                epReachArg.realTask=(HttpFindEndPointTask)taskCtx.realTask;
                epReachArg.currentTask=(HttpFindEndPointTask)taskCtx.currentTask;
                epReachArg.succeed=false;
                epReachArg.tracePath=taskCtx.tracePath;
                epReachArg.errorInfo=erInfo;

                if(_local_OnEndPointReached!=null) _local_OnEndPointReached(this,epReachArg);
            }
        }
        #endregion
    }
}
