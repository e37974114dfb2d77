using System;

namespace Plugin.App.Models.MQModel
{
    /// <summary>
    /// Organization the terminal belongs to, sent through the message queue.
    /// </summary>
    public class Organization
    {
        /// <summary>
        /// Id организации
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Имя организации
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Юр. название
        /// </summary>
        public string LegalName { get; set; }

        /// <summary>
        /// Адрес организации
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Юр.адрес
        /// </summary>
        public string LegalAddress { get; set; }

        /// <summary>
        /// ИНН организации
        /// </summary>
        public long TaxNumber { get; set; }

        /// <summary>
        /// UID Iiko
        /// </summary>
        public string IikoUid { get; set; }
    }
}
