using System;

namespace CalveVel.Profile {
	//более продвинутый профильный компонент - нужен для быстрого сравнения изменения server<->local
	public interface ISerializableComponent {
		/// <summary>
		/// Each change is raised as an Operation, so a server copy and a local copy can be compared
		/// by change instead of in full.
		/// </summary>
		event Action<ISerializableComponent, Operation> SerializablePropertyChanged;
		string SerializableName { get; }
		object SerializeObject { get; }

	}
}
