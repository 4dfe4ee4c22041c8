/*
 * Value type pairing a node's Guid with its NodeGroup. Every property access, the constructor,
 * SetNewInfo and ToString write debug log entries. EmptyNodeInfo pairs Guid.Empty with
 * NodeGroup.None. Because this is a struct, SetNewInfo called on a copy changes only that copy.
 */
using System;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Utils;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes.Enums;

namespace TalbeVia.SmartControls
{
    public struct NodeInfo
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Пустой объект NodeInfo
        /// </summary>
        public static NodeInfo EmptyNodeInfo = new NodeInfo(Guid.Empty, NodeGroup.None);

        /// <summary>
        /// Backing fields; code inside the struct reads and writes them only through the logging
        /// properties, except in the constructor.
        /// </summary>
        private Guid nodeGuid;
        private NodeGroup nodeGroup;

        /// <summary>
        /// ID элемента.
        /// </summary>
        public Guid ID
        {
            get
            {
                log.Debug("Свойство ID, get");

                return nodeGuid;
            }
            set
            {
                log.Debug("Свойство ID, set");

                nodeGuid = value;
            }
        }

        /// <summary>
        /// Группа элемента.
        /// </summary>
        public NodeGroup Group
        {
            get
            {
                log.Debug("Свойство Group, get");

                return nodeGroup;
            }
            set
            {
                log.Debug("Свойство Group, set");

                nodeGroup = value;
            }
        }

        /// <summary>
        /// Assigns the fields directly, because a struct constructor must set every field before it
        /// can call property setters on this.
        /// </summary>
        public NodeInfo(Guid initGuid, NodeGroup initGroup)
        {
            log.Debug("Конструктор, вход");

            nodeGuid = initGuid;
            nodeGroup = initGroup;

            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Goes through the ID and Group setters, so each call also logs the two setter entries.
        /// </summary>
        public void SetNewInfo(Guid newGuid, NodeGroup newGroup)
        {
            log.Debug("Метод SetNewInfo, вход");

            this.ID = newGuid;
            this.Group = newGroup;

            log.Debug("Метод SetNewInfo, выход");
        }

        public override string ToString()
        {
            log.Debug("Метод ToString");

            // Format is the Guid's default text, a comma, then the group's integer value, for
            // example "<guid>,2" for a group whose value is 2.
            return this.ID.ToString() + ',' + ((int)this.Group).ToString();
        }

    }
}
