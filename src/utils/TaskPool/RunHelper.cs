/*
 * Runs a caller's delegate as a task on a given TaskScheduler and keeps any exception it throws
 * from escaping the task. Every overload has the same shape: Task.Factory.StartNew queues a
 * wrapper on the scheduler, the wrapper calls doWork, and on an exception it first calls
 * errorAction if one was given, then writes two error log entries. The task therefore ends as
 * completed rather than faulted, and the value-returning overloads hand back default(T) instead.
 * The RunAsync pair awaits the same kind of started task, so their callers get that result through
 * an async method.
 */
using Device_Resources.Log;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace ObjServer.code.utils.TaskPool
{
    public static class RunHelper
    {
        //-------------------------Run--------------------------------//

        /// <summary>
        /// errorAction(任务) -> errorAction(主线程)
        /// </summary>
        public static Task Run(this TaskScheduler scheduler, Action<object> doWork, object arg = null, Action<Exception> errorAction = null)
        {
            // arg travels as StartNew's state object and reaches doWork as obj, so the lambda does
            // not capture it; with no arg given, doWork receives null. CancellationToken.None
            // means the task can't be cancelled from outside.
            return Task.Factory.StartNew((obj) =>
            {
                try
                {
                    doWork(obj);
                }
                catch (Exception e)
                {
                    // errorAction runs here, inside the task on the scheduler's thread and before
                    // the log writes; if it throws, the logging is skipped and that exception
                    // faults the task.
                    if (errorAction != null)
                        errorAction(e);
                    OutPutLog.LOGE(LogType.NONE, "[Run]:ThreadUtil.Run错误");
                    OutPutLog.LOGE(LogType.NONE, e);
                }
            }, arg, System.Threading.CancellationToken.None, TaskCreationOptions.None, scheduler);
        }
        /// <summary>
        /// errorAction(任务) -> errorAction(主线程)
        /// </summary>
        public static Task Run(this TaskScheduler scheduler, Action doWork, Action<Exception> errorAction = null)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    doWork();
                }
                catch (Exception e)
                {
                    if (errorAction != null)
                        errorAction(e);
                    OutPutLog.LOGE(LogType.NONE, "[Run]:ThreadUtil.Run错误");
                    OutPutLog.LOGE(LogType.NONE, e);
                }
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, scheduler);
        }


        /// <summary>
        /// errorAction(任务) -> errorAction(主线程)
        /// </summary>
        public static Task Run(this TaskScheduler scheduler, Action doWork, System.Threading.CancellationToken token, Action<Exception> errorAction = null)
        {
            // The token is only checked by StartNew: if it is cancelled before the task starts,
            // the task ends cancelled and doWork never runs. doWork is not given the token, so
            // once it is running it continues to completion.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    doWork();
                }
                catch (Exception e)
                {
                    if (errorAction != null)
                        errorAction(e);
                    OutPutLog.LOGE(LogType.NONE, "[Run]:ThreadUtil.Run错误");
                    OutPutLog.LOGE(LogType.NONE, e);
                }
            }, token, TaskCreationOptions.None, scheduler);
        }


        /// <summary>
        /// errorAction(任务) -> errorAction(主线程)
        /// </summary>
        public static Task<T> Run<T>(this TaskScheduler scheduler, Func<object, T> doWork, object arg = null, Action<Exception> errorAction = null)
        {
            return Task.Factory.StartNew((obj) =>
            {
                try
                {
                    return doWork(obj);
                }
                catch (Exception e)
                {
                    if (errorAction != null)
                        errorAction(e);
                    OutPutLog.LOGE(LogType.NONE, "[Run]:ThreadUtil.Run错误");
                    OutPutLog.LOGE(LogType.NONE, e);
                    // A failure yields default(T), for example 0 for int or null for a reference
                    // type, so the task alone can't tell a failure from a real result of that
                    // value.
                    return default(T);
                }
            },
            arg, System.Threading.CancellationToken.None, TaskCreationOptions.None, scheduler);
        }
        /// <summary>
        /// errorAction(任务) -> errorAction(主线程)
        /// </summary>
        public static Task<T> Run<T>(this TaskScheduler scheduler, Func<T> doWork, Action<Exception> errorAction = null)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    return doWork();
                }
                catch (Exception e)
                {
                    if (errorAction != null)
                        errorAction(e);
                    OutPutLog.LOGE(LogType.NONE, "[Run]:ThreadUtil.Run错误");
                    OutPutLog.LOGE(LogType.NONE, e);
                    return default(T);
                }
            },
            System.Threading.CancellationToken.None, TaskCreationOptions.None, scheduler);
        }
        //-------------------------RunAsync--------------------------------//
        /// <summary>
        /// errorAction(任务) -> errorAction(主线程)
        /// </summary>
        public static async Task<T> RunAsync<T>(this TaskScheduler scheduler, Func<object, T> doWork, object arg = null, Action<Exception> errorAction = null)
        {
            // Awaiting the started task makes this method's own task complete with the same value;
            // because the wrapper swallows doWork's exceptions, the await sees default(T) on
            // failure rather than an exception.
            return await Task.Factory.StartNew((obj) =>
            {
                try
                {
                    return doWork(obj);
                }
                catch (Exception e)
                {
                    if (errorAction != null)
                        errorAction(e);
                    OutPutLog.LOGE(LogType.NONE, "[Run]:ThreadUtil.Run错误");
                    OutPutLog.LOGE(LogType.NONE, e);
                    return default(T);
                }
            }, arg, System.Threading.CancellationToken.None, TaskCreationOptions.None, scheduler);
        }

        /// <summary>
        /// errorAction(任务) -> errorAction(主线程)
        /// </summary>
        public static async Task<T> RunAsync<T>(this TaskScheduler scheduler, Func<T> doWork, Action<Exception> errorAction = null)
        {
            // Without arg, the closure captures doWork directly; errors still come back as
            // default(T) from the awaited task.
            return await Task.Factory.StartNew(() =>
            {
                try
                {
                    return doWork();
                }
                catch (Exception e)
                {
                    if (errorAction != null)
                        errorAction(e);
                    OutPutLog.LOGE(LogType.NONE, "[Run]:ThreadUtil.Run错误");
                    OutPutLog.LOGE(LogType.NONE, e);
                    return default(T);
                }
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, scheduler);
        }
    }
}
