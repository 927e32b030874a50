// Stand-in for the DevExpress enum DevExpress.DataAccess.Json.JsonNodeType.
using System;
using System.Collections.Generic;

namespace DevExpress.DataAccess.Json {
	public enum JsonNodeType {
		Object,
		Array,
		Property
	}

	public class JsonSchemaNode {
		public JsonSchemaNode(string name, JsonNodeType nodeType, Type type) {
			Name = name;
			NodeType = nodeType;
			Type = type;
			Nodes = new List<JsonSchemaNode>();
		}
		public string Name { get; private set; }
		public JsonNodeType NodeType { get; private set; }
		public Type Type { get; private set; }
		public JsonSchemaNode Parent { get; private set; }
		public List<JsonSchemaNode> Nodes { get; private set; }
		public void AddNode(JsonSchemaNode node) {
			node.Parent = this;
			Nodes.Add(node);
		}
		public string GetFullName() {
			return Parent == null ? Name : Parent.GetFullName() + "." + Name;
		}
		public JsonSchemaNode[] GetFlatModel() {
			var result = new List<JsonSchemaNode>();
			Flatten(this, result);
			return result.ToArray();
		}
		static void Flatten(JsonSchemaNode node, List<JsonSchemaNode> result) {
			result.Add(node);
			foreach(var child in node.Nodes)
				Flatten(child, result);
		}
	}
}
