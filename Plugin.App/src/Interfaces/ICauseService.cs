using System;
using System.Collections.Generic;
using DynamicData;
using Plugin.App.Models;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// The host's delivery cancel causes, with the plug-in's virtual ones.
    /// </summary>
    public interface ICauseService
    {
        void Start();
        void Stop();
        DeliveryCancelCauseDto GetCancelCause(string name);
        IObservable<IChangeSet<DeliveryCancelCauseDto>> CauseListConnect();
        List<DeliveryCancelCauseDto> GetCancelCauseList();
    }
}
