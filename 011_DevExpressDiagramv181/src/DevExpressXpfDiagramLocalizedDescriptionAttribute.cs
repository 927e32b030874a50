/*
 * Description attribute whose constructor argument is a resource key. On first read the key is
 * replaced by the looked-up string, and one resource manager is shared by all instances.
 */
using System;
using System.Resources;
using System.ComponentModel;

[AttributeUsage(AttributeTargets.All)]
internal class DevExpressXpfDiagramLocalizedDescriptionAttribute : DescriptionAttribute {
	static ResourceManager rm;
	bool loaded;
	public DevExpressXpfDiagramLocalizedDescriptionAttribute(string name)
		: base(name) {
	}
	public override string Description {
		get {
			if(!loaded) {
				loaded = true;
				if(rm == null) {
					// Double-checked locking, so only one thread creates the shared manager.
					lock(typeof(DevExpressXpfDiagramLocalizedDescriptionAttribute)) {
						if(rm == null) {
							rm = new global::System.Resources.ResourceManager("DevExpress.Xpf.Diagram.Descriptions", typeof(DevExpressXpfDiagramLocalizedDescriptionAttribute).Assembly);
						}
					}
				}
				DescriptionValue = rm.GetString(base.Description);
			}
			return base.Description;
		}
	}
}
