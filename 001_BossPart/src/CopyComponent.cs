/*
 * Copies a component's field and property values onto a component of the same type on another
 * GameObject, using reflection. Copy selects or creates the target component according to the
 * mode. CopyProperty then copies the members declared on the type and on each base type, stopping
 * at the engine's base classes.
 */
using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// ゲームオブジェクトにコンポーネントをコピーするクラス
/// </summary>
public static class CopyComponent{
	/// <summary>
	/// 指定したGameObjectに指定したComponentをコピーする
	/// </summary>
	public static bool Copy(Component src, GameObject target, CopyComponentType copyType = CopyComponentType.Auto)
	{
		//コピー元タイプを取得
		Type type = src.GetType();
		Component targetComponent = null;
		
		//コピー先にコンポーネントを登録
		switch(copyType)
		{
		// Add always creates a new component. Overwrite uses only an existing one, and when none
		// exists Copy returns false without copying anything.
		case CopyComponentType.Add:
			targetComponent = target.AddComponent(type);
			break;
		case CopyComponentType.Overwrite:
			targetComponent = target.GetComponent(type);
			break;
		// Auto reuses an existing component of the type and adds one only when none is found.
		case CopyComponentType.Auto:
			targetComponent = target.GetComponent(type);
			if(targetComponent == null)
			{
				targetComponent = target.AddComponent(type);
			}
			break;
		}
		
		if(targetComponent == null)
		{
			return false;
		}
		
		//現在の階層のプロパティをコピー
		CopyProperty(type, src, targetComponent);
		return true;
	}
	
	/// <summary>
	/// コンポーネントのプロパティをコピー
	/// </summary>
	private static void CopyProperty(Type type, Component src, Component targetComponent)
	{
		//フィールドをセット
		FieldInfo[] fields = type.GetFields(
			BindingFlags.Public |
			BindingFlags.NonPublic |
			BindingFlags.DeclaredOnly |
			BindingFlags.Instance);
		
		foreach (FieldInfo field in fields)
		{
			if(field.IsStatic)
			{
				continue;
			}
			// Any exception from a single member is swallowed, so one failing member does not stop
			// the rest from copying.
			try
			{
				field.SetValue(targetComponent, field.GetValue(src));
			}
			catch
			{
			}
		}
		
		//プロパティをセット
		PropertyInfo[] properties = type.GetProperties((BindingFlags.Public |
			BindingFlags.NonPublic |
			BindingFlags.DeclaredOnly |
			BindingFlags.Instance));
		
		foreach (PropertyInfo prop in properties)
		{
			// Members without a setter are skipped. A property without a getter throws in
			// GetValue, and that exception is swallowed below.
			if(!prop.CanWrite)
			{
				continue;
			}
			try
			{
				prop.SetValue(targetComponent, prop.GetValue(src, null), null);
			}
			catch
			{
			}
		}
		
		//コンポーネントのTypeを取得
		Type baseType = type.BaseType;
		
		//MonoBehaviour等のエンジン基底クラスになったら抜ける
		if(baseType == null || baseType == typeof(MonoBehaviour) || baseType == typeof(Behaviour) || baseType == typeof(Component))
		{
			return;
		}

		//再帰処理
		CopyProperty(baseType, src, targetComponent);
	}
}
