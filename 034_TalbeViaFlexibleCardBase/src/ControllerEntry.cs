/*
 * Wraps a controller type found by reflection. At construction it checks that the type has a
 * public constructor taking an IControlledView and a public static one-parameter
 * CheckCompatibility method, then uses both to build controllers for a given view.
 */
using System;
using System.Reflection;
using TalbeVia.VisualControls.Interfaces;
using log4net;

namespace TalbeVia.FlexibleCard.Base
{
    public class ControllerEntry 
    {
        /// <summary>
        /// Looked up by name alone with GetMethod, so overloads of this name make the lookup throw
        /// AmbiguousMatchException.
        /// </summary>
        private const string CheckMethodName = "CheckCompatibility";

        private MethodInfo checkMethodRef;
        private ConstructorInfo constructorRef;

        //проверочный метод
        private MethodInfo CheckMethod
        {
            get { return checkMethodRef; }
        }

        //конструктор контроллера 
        private ConstructorInfo Constructor
        {
            get { return constructorRef; }
        }

        public ControllerEntry(System.Type controllerType)
        {
            if (controllerType == null)
            {
                log.Error("Конструктор, тип контроллера пуст");
                // Every check here throws before the entry is finished, so a caller that stores
                // the entry after construction never holds one without its constructor and check
                // method.
                throw new System.Exception("Тип контроллера пуст");
            }
            System.Type[] types = new System.Type[] { typeof(IControlledView) };
            constructorRef = controllerType.GetConstructor(types);
            if (constructorRef == null)
            {
                log.Error(
                    "Конструктор, конструктор контроллера не найден или некорректен");
                throw new System.Exception("Конструктор контроллера  не найден или некорректен");
            }
            checkMethodRef = controllerType.GetMethod(CheckMethodName);
            // Only the parameter count and static flag are checked, not the parameter type. A
            // method whose parameter cannot take the view fails later, at Invoke.
            if ((checkMethodRef == null) || (checkMethodRef.GetParameters().Length != 1)
                || !checkMethodRef.IsStatic)
            {
                log.Error(
                    "Конструктор, проверочный метод не найден или некорректен");
                throw new System.Exception("Проверочный метод не найден или некорректен");
            }
        }

        private bool CheckCompatibility(IControlledView view)
        {
            // The method is static, so the target is null. Its return value is unboxed to bool, so
            // the controller's method must return bool.
            return (bool) CheckMethod.Invoke(null, new object[] {view});
        }

        public TalbeVia.VisualControls.Interfaces.IController CreateController(IControlledView view)
        {
            // Yields null if the type's CheckCompatibility rejects the view or the type does not
            // implement IController. Constructor exceptions arrive wrapped in
            // TargetInvocationException.
            if (!CheckCompatibility(view))
                return null;
            return Constructor.Invoke(new object[]{view}) as IController;
        }

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
