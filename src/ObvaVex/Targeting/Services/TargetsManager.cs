using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Targeting.Messages;
using ObvaVex.Targeting.Resources;
using ObvaVex.Utils;

namespace ObvaVex.Targeting.Services
{
    /// <summary>
    /// Keeps the list of the targets and the active target. The list is loaded from the targets
    /// file by <see cref="Initialize"/> and saved to it after each change: a root element holding
    /// the element each target writes with <see cref="Target.SaveToXml"/>. Changes of the active
    /// target are announced with <see cref="TargetMessage"/> messages.
    /// </summary>
    public class TargetsManager : ServicesEntity, ITargetsManager
    {
        #region Constant Fields

        /// <summary>
        /// Name of the root element of the targets file.
        /// </summary>
        private const string XmlTag_Targets = "targets";

        #endregion

        #region Fields

        private readonly List<Target> targets = new List<Target>();
        private string targetsFilePath;
        private Target activeTarget;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the active target; null when there is none.
        /// </summary>
        public Target ActiveTarget => activeTarget;

        #endregion

        #region Methods

        /// <summary>
        /// Loads the targets from the given file and activates the default one, or else the first.
        /// Elements of an unknown target type are skipped; a missing file gives an empty list.
        /// </summary>
        /// <param name="targetsFilePath">The path of the targets file.</param>
        public void Initialize(string targetsFilePath)
        {
            this.targetsFilePath = targetsFilePath;

            lock (SyncRoot)
            {
                targets.Clear();

                if (File.Exists(targetsFilePath))
                {
                    foreach (var element in XDocument.Load(targetsFilePath).Root.Elements(Target.XmlTag_Target))
                    {
                        var target = CreateTarget((string)element.Attribute(Target.XmlTag_Type), element.ElementValue(Target.XmlTag_Name, string.Empty));
                        if (target == null)
                        {
                            LoggerService.Info($"Unknown target type '{(string)element.Attribute(Target.XmlTag_Type)}' in {targetsFilePath}");
                            continue;
                        }

                        target.LoadFromXml(element);
                        targets.Add(target);
                    }
                }
            }

            SetActiveTarget(targets.FirstOrDefault(t => t.IsDefault) ?? targets.FirstOrDefault());
        }

        /// <summary>
        /// Disconnects the targets that are online and saves the targets to the targets file.
        /// </summary>
        public void Deinitialize()
        {
            foreach (var target in targets.Where(t => t.OnLine).ToArray())
                target.Disconnect();

            Save();
        }

        /// <summary>
        /// Makes the given target the active one. The change is announced by BeforeTargetChange,
        /// with the previous target, and AfterTargetChange, with the new one; Deactivate and
        /// Activate are sent in between for each of them.
        /// </summary>
        /// <param name="target">The target, or null for none.</param>
        public void SetActiveTarget(Target target)
        {
            var previous = activeTarget;
            if (previous == target)
                return;

            Messenger.Instance.Send(new TargetMessage(TargetOperation.BeforeTargetChange, previous));
            if (previous != null)
                Messenger.Instance.Send(new TargetMessage(TargetOperation.Deactivate, previous));

            activeTarget = target;

            if (target != null)
                Messenger.Instance.Send(new TargetMessage(TargetOperation.Activate, target));
            Messenger.Instance.Send(new TargetMessage(TargetOperation.AfterTargetChange, target));
        }

        /// <summary>
        /// Creates a new runtime target, named after <see cref="TargetingStrings.NewTarget"/> with
        /// a number when the name is taken, adds it to the list and saves the list.
        /// </summary>
        /// <returns>The new target.</returns>
        public Target CreateTarget()
        {
            Target target;
            lock (SyncRoot)
            {
                var name = TargetingStrings.NewTarget;
                for (int i = 2; targets.Any(t => t.Name == name); i++)
                    name = $"{TargetingStrings.NewTarget} {i}";

                target = new RuntimeTarget(name);
                targets.Add(target);
            }

            Save();
            Messenger.Instance.Send(new TargetMessage(TargetOperation.Add, target));
            return target;
        }

        /// <summary>
        /// Removes a target from the list and saves the list. An online target is disconnected
        /// first, and an active one leaves no target active.
        /// </summary>
        /// <param name="target">The target.</param>
        public void RemoveTarget(Target target)
        {
            if (target.OnLine)
                target.Disconnect();

            if (activeTarget == target)
                SetActiveTarget(null);

            lock (SyncRoot)
            {
                targets.Remove(target);
            }

            Save();
        }

        /// <summary>
        /// Disconnects and removes all the targets; none is active then.
        /// </summary>
        public void ClearTargets()
        {
            lock (SyncRoot)
            {
                foreach (var target in targets.Where(t => t.OnLine).ToArray())
                    target.Disconnect();
                targets.Clear();
            }

            SetActiveTarget(null);
        }

        /// <summary>
        /// Asks the user for a new name of the target, which must be neither empty nor the name of
        /// another target, then renames the target and saves the list.
        /// </summary>
        /// <param name="target">The target.</param>
        public void RenameTarget(Target target)
        {
            var name = DialogService.RequestInput(new DialogInputSettings(string.Format(TargetingStrings.RenameTargetIn, targetsFilePath),
                                                                          TargetingStrings.RenameTarget,
                                                                          target.Name,
                                                                          value => ValidateName(target, value)));
            if (string.IsNullOrEmpty(name) || ValidateName(target, name) != null)
                return;

            target.Name = name;
            Save();
        }

        /// <summary>
        /// Creates a target of the given type name: the class deriving from <see cref="Target"/>
        /// whose name it is.
        /// </summary>
        /// <returns>The target, or null when no such class is known.</returns>
        private static Target CreateTarget(string type, string name)
        {
            var targetType = IoC.Instance.ResolveTypes(typeof(Target)).FirstOrDefault(t => t.Name == type);
            return targetType == null ? null : (Target)System.Activator.CreateInstance(targetType, name);
        }

        /// <summary>
        /// Saves the targets to the targets file; nothing is saved before <see cref="Initialize"/>.
        /// </summary>
        private void Save()
        {
            if (string.IsNullOrEmpty(targetsFilePath))
                return;

            XElement root;
            lock (SyncRoot)
            {
                root = new XElement(XmlTag_Targets, targets.Select(t => t.SaveToXml()));
            }

            new XDocument(root).Save(targetsFilePath);
        }

        /// <summary>
        /// Checks a new name of a target.
        /// </summary>
        /// <returns>The error message, or null when the name is valid.</returns>
        private string ValidateName(Target target, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return TargetingStrings.EmptyTargetNameNotAllowed;

            if (targets.Any(t => t != target && t.Name == name))
                return string.Format(TargetingStrings.TargetAlreadyExists, name);

            return null;
        }

        #endregion
    }
}
