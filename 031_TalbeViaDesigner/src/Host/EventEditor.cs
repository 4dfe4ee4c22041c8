using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Windows.Forms.Design;
using Microsoft.CSharp;

namespace TalbeVia.Designer.Host
{
    /// <summary>
    /// Редактор обработчиков событий
    /// </summary>
    public class EventEditor : UITypeEditor
    {
        /// <summary>
        /// Конструктор для редактора обработчиков событий
        /// </summary>
        public EventEditor() { }

        /// <summary>
        /// Обработка события регистрации новых обработчиков событий
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="objectValue"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object objectValue)
        {
            // If it's a bad call, do nothing.
            if (context != null && context.Instance != null && context.PropertyDescriptor != null && provider != null)
            {
                CodeMemberMethod methodMember;
                string methodName;
                string eventMethodSignature;
                string methodCode;

                IWindowsFormsEditorService edSvc =
                    (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                // Only event property descriptors that expose method code can be edited here.
                // Anything else shows the hint message instead.
                if (context.PropertyDescriptor is EventBindingService.IEventMethodCode)
                {
                    // Obtain needed services
		            DesignerHost host = (DesignerHost) context.GetService(typeof(IDesignerHost));
                    IComponent component = (IComponent) context.Instance;
                    IEventBindingService eventBindingService = host.GetService(typeof(IEventBindingService)) as IEventBindingService;

                    // Get the event we will be generating code around.
                    EventDescriptor eventDescriptor = eventBindingService.GetEvent(context.PropertyDescriptor);

                    // An empty or whitespace name means no handler is bound yet, so a unique one
                    // is generated.
                    methodName = (string) objectValue;
        
            		// Generate a unique method name if the one passed in is null.
                    if ((methodName == null) || (methodName.Trim() == String.Empty))
                        methodName = eventBindingService.CreateUniqueMethodName(component, eventDescriptor);

		            // Create our method member.
                    methodMember = host.UseMethod(component, eventDescriptor, methodName);

		            // Generate the signature of the EventHandler-compliant method.
		            eventMethodSignature = "";

                    // The signature line is taken from CodeDOM output. With C bracing the opening
                    // brace sits on its own line, so the first line that is not blank and not a
                    // brace is the declaration.
                    CodeGeneratorOptions opts = new CodeGeneratorOptions();
                    opts.BlankLinesBetweenMembers = true;
                    opts.BracingStyle = "C";
                    opts.ElseOnClosing = false;
                    opts.IndentString = "\t";

                    using (StringWriter sw = new StringWriter())
		            { 
                        Microsoft.CSharp.CSharpCodeProvider codeDomProvider = Talbevia.Client.CommonTypes.CodeDomHelper.GetCSharpCodeProvider();
        
			            // Generate code for just this method member to our StringWriter, using the codeDomProvider.
                        codeDomProvider.GenerateCodeFromMember(methodMember, sw, opts);
        
			            // Use a StringReader to iterate through the lines of code.
			            using (StringReader sr = new StringReader(sw.ToString()))
			            {
				            // The method signature is the first line that is neither empty nor a brace.
				            while (true)
				            {
					            eventMethodSignature = sr.ReadLine();
					            // A null line means the reader hit the end of the text without
					            // finding a declaration. This is reported as an error below.
					            if (eventMethodSignature == null || (eventMethodSignature.Trim() != string.Empty && eventMethodSignature != "{" && eventMethodSignature != "}"))
						            break;
				            }

				            if (eventMethodSignature == null)
					            throw new ApplicationException("Не удалось получить объявление метода обработки события " + eventDescriptor.DisplayName);
			            }
                    }

                    // The original code is kept in methodCode so that the change notification can
                    // carry both the old and the new values.
                    EventBindingService.IEventMethodCode eventMethodCode = (EventBindingService.IEventMethodCode)context.PropertyDescriptor;
                    // Get the method code associated with the property descriptor.
                    methodCode = eventMethodCode.GetMethodCode(context.Instance);

                    EventEditorForm editorForm = new EventEditorForm(methodCode, eventMethodSignature);
		
		            // Place our dialog.
                    edSvc.ShowDialog(editorForm);

                    // If OK, Write changes to the control.
                    if (editorForm.DialogResult == DialogResult.OK)
                    {
                        // Update method code with what we received from the dialog.
                        eventMethodCode.SetMethodCode(context.Instance, editorForm.MethodCode);

			            // Notify of the model change.
                        IComponentChangeService changeService = (IComponentChangeService)context.GetService(typeof(IComponentChangeService));

                        // Without a change service the code is still stored, but the designer gets
                        // no notification.
                        if (changeService != null)
				            changeService.OnComponentChanged(component, eventDescriptor, methodCode, editorForm.MethodCode);

			            // Return the new method name to build the display string.
                        return methodName;
                    }
                }
                else
                {
                    MessageBox.Show("Необходимо выбрать на форме один элемент управления.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
    		
            // A cancelled dialog or an invalid context returns the incoming value, so the binding
            // stays as it was.
            return objectValue;
        }

        /// <summary>
        /// Назначить стиль редактора ссылок на обработчики событий
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // A modal dialog is used only when there is an instance to bind handlers to.
            if (context != null && context.Instance != null)
                return UITypeEditorEditStyle.Modal;
            return base.GetEditStyle(context);
        }

    }
}
