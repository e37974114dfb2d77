/*
 * Keeps a reactive list of delivery cancel causes built from the host's causes, plus virtual
 * entries derived from the first cause whose name contains Widget.DeleteData. Start fills the
 * list, and every DeliveryCancelCauseChanged notification rebuilds it from scratch. Subscribers
 * see the edits through CauseListConnect, while GetCancelCause and GetCancelCauseList read the
 * current items. All name matching is a lower-cased substring test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using DynamicData;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Wpf.Resources.Localization;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;

namespace Plugin.App.Services
{
    public class CauseService : ICauseService, IDisposable
    {
        private readonly IOperationService _operationService;
        private readonly Resto.Front.Api.INotificationService _notificationService;
        
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        /// <summary>
        /// A SourceList lets views observe change sets. Clear and AddRange each emit changes, so
        /// observers see a rebuild as removals followed by additions.
        /// </summary>
        private readonly SourceList<DeliveryCancelCauseDto> _cancelCauses = new SourceList<DeliveryCancelCauseDto>();

        public CauseService(IOperationService operationService, Resto.Front.Api.INotificationService notificationService)
        {
            _operationService = operationService;
            _notificationService = notificationService;
            
            // Subscribed in the constructor, so a change event that arrives before Start also
            // triggers a rebuild.
            _notificationService.DeliveryCancelCauseChanged.Subscribe(CauseChange).DisposeWith(_disposable);
        }

        private void CauseChange(EntityChangedEventArgs<IDeliveryCancelCause> eventArgs)
        {
            Initialize();
        }

        /// <summary>
        /// Host causes with a null Name are skipped, because every later match calls ToLower on
        /// Name. A cause whose name contains Widget.CauseNoDish navigates to ChangeOrder; all
        /// others navigate to DeliveryCancel.
        /// </summary>
        private void Initialize()
        {
            if (_cancelCauses.Items.Any())
                _cancelCauses.Clear();

            _cancelCauses.AddRange(_operationService
                .GetDeliveryCancelCauses().Where(q=> q.Name != null).Select(s => new DeliveryCancelCauseDto
            {
                Id = s.Id,
                Name = s.Name,
                IsVisible = !s.Name.ToLower().Contains("".ToLower()),
                NavigateTo = s.Name.ToLower().Contains(Widget.CauseNoDish.ToLower())
                    ? OrderViewState.ChangeOrder
                    : OrderViewState.DeliveryCancel
            }));

            // The virtual entry copies the Id of the first cause matching Widget.DeleteData. If no
            // such cause exists, nothing is added.
            if (_cancelCauses.Items.FirstOrDefault(q => q.Name.ToLower().Contains("".ToLower())) == null)
            {
                var commentCause = _cancelCauses.Items.Where(q => q.Name.ToLower().Contains(Widget.DeleteData.ToLower()))
                    .Select(s => new DeliveryCancelCauseDto
                        {
                            Id = s.Id,
                            Name = "",
                            IsVisible = false,
                            IsVirtual = true,
                            NavigateTo = OrderViewState.CauseComment
                        })
                    .FirstOrDefault();
                if (commentCause != null)
                    _cancelCauses.Add(commentCause);
            }

            // Adds a visible virtual NoDishCause entry named Widget.CauseNoDish only when no host
            // cause already contains that text. Because the list is cleared first, each rebuild
            // adds this entry at most once.
            if (_cancelCauses.Items.FirstOrDefault(q => q.Name.ToLower().Contains(Widget.CauseNoDish.ToLower())) ==
                null)
            {
                var noDishCause = _cancelCauses.Items
                    .Where(q => q.Name.ToLower().Contains(Widget.DeleteData.ToLower()))
                    .Select(s => new DeliveryCancelCauseDto
                    {
                        Id = s.Id,
                        Name = Widget.CauseNoDish,
                        IsVisible = true,
                        IsVirtual = true,
                        NavigateTo = OrderViewState.NoDishCause
                    })
                    .FirstOrDefault();
                if (noDishCause != null)
                    _cancelCauses.Add(noDishCause);
            }
        }

        /// <summary>
        /// Returns the first cause whose name contains the given text; for example, "late" matches
        /// "Courier late". Otherwise it builds a new visible virtual cause with that name and the
        /// DeleteData cause's Id, without adding it to the list. It returns null when neither
        /// exists, and a null name throws.
        /// </summary>
        public DeliveryCancelCauseDto GetCancelCause(string name)
        {
            return _cancelCauses.Items.FirstOrDefault(q => q.Name.ToLower().Contains(name.ToLower())) ?? _cancelCauses
                .Items.Where(q => q.Name.ToLower().Contains(Widget.DeleteData.ToLower())).Select(s =>
                    new DeliveryCancelCauseDto
                    {
                        Id = s.Id,
                        Name = name,
                        IsVisible = true,
                        IsVirtual = true
                    }).FirstOrDefault();
        }

        public IObservable<IChangeSet<DeliveryCancelCauseDto>> CauseListConnect()
        {
            return _cancelCauses.Connect();
        }

        public List<DeliveryCancelCauseDto> GetCancelCauseList()
        {
            return _cancelCauses.Items.ToList();
        }

        public void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Both Stop and Dispose dispose the list, but only Dispose releases the change-event
        /// subscription.
        /// </summary>
        public void Stop()
        {
            _cancelCauses.Dispose();
        }

        public void Dispose()
        {
            _disposable?.Dispose();
            _cancelCauses?.Dispose();
        }
    }
}
