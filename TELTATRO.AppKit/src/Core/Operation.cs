using System;
using System.Collections.Generic;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	// An undoable edit: a named list of changes run in order and undone in reverse.
	public class Operation
	{
		private OperationManager mManager;
		private string mName;
		private List<Change> mChanges = new List<Change>();
		private IOperationOriginator mOriginator;
		private object mSelectionAfterDo;
		private object mSelectionAfterUndo;

		public Operation(OperationManager manager, string name)
		{
			mManager = manager;
			mName = name;
		}

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		public List<Change> Changes
		{
			get { return mChanges; }
		}

		public IOperationOriginator Originator
		{
			get { return mOriginator; }
			set { mOriginator = value; }
		}

		public object SelectionAfterDo
		{
			get { return mSelectionAfterDo; }
			set { mSelectionAfterDo = value; }
		}

		public object SelectionAfterUndo
		{
			get { return mSelectionAfterUndo; }
			set { mSelectionAfterUndo = value; }
		}

		public void AddChange(Change change)
		{
			change.Operation = this;
			mChanges.Add(change);
		}

		public void AddChanges(IEnumerable<Change> changes)
		{
			foreach (Change change in changes)
			{
				AddChange(change);
			}
		}

		// Does every change and records the operation for undo; a failing change rolls back the
		// changes done before it and the exception goes on to the caller. Run of an operation
		// started inside another (a joined level) only closes that level: the outermost Run does
		// the changes of all levels as one step. An operation without changes is not recorded.
		public void Run()
		{
			if ((mManager != null && !mManager.Close(this)) || mChanges.Count == 0)
			{
				return;
			}
			Do();
			if (mManager != null)
			{
				mManager.Done(this);
			}
		}

		// Runs the operation; a failure is reported to the user and false returned.
		public bool TryRunWithUI()
		{
			try
			{
				Run();
				return true;
			}
			catch (Exception e)
			{
				UserAssistent ua = mManager != null && mManager.Editor != null ? mManager.Editor.UA : new UserAssistent();
				ua.ReportException(mName != null ? mName + ": " + e.Message : e.Message);
				return false;
			}
		}

		internal void Do()
		{
			if (mOriginator != null)
			{
				mOriginator.OnBeforeDoOperation(this);
			}
			int n = 0;
			try
			{
				for (; n < mChanges.Count; ++n)
				{
					mChanges[n].Do();
				}
			}
			catch
			{
				while (--n >= 0)
				{
					mChanges[n].Undo();
				}
				throw;
			}
			if (mOriginator != null)
			{
				mOriginator.OnAfterDoOperation(this);
			}
		}

		internal void Undo()
		{
			if (mOriginator != null)
			{
				mOriginator.OnBeforeUndoOperation(this);
			}
			for (int n = mChanges.Count - 1; n >= 0; --n)
			{
				mChanges[n].Undo();
			}
			if (mOriginator != null)
			{
				mOriginator.OnAfterUndoOperation(this);
			}
		}
	}

	// One step of an operation.
	public class Change
	{
		private Operation mOperation;

		public Operation Operation
		{
			get { return mOperation; }
			set { mOperation = value; }
		}

		public virtual void Do()
		{
		}

		public virtual void Undo()
		{
		}
	}

	// Sets the properties of a bag on a holder; undo puts back the values read before.
	public class PropertyChange : Change
	{
		private IPropertyHolder mHolder;
		private PropertyBag mPropertyBag;
		private List<KeyValuePair<PropertyPath, object>> mOldValues;

		public PropertyChange(IPropertyHolder holder, PropertyBag bag)
		{
			mHolder = holder;
			mPropertyBag = bag;
		}

		// Sets one property, given by its path text (e.g. "attribute/href").
		public PropertyChange(IPropertyHolder holder, string path, object value)
		{
			mHolder = holder;
			mPropertyBag = new PropertyBag();
			mPropertyBag[path] = value;
		}

		public PropertyBag PropertyBag
		{
			get { return mPropertyBag; }
		}

		public override void Do()
		{
			mOldValues = new List<KeyValuePair<PropertyPath, object>>();
			foreach (PropertyPath path in mPropertyBag)
			{
				mOldValues.Add(new KeyValuePair<PropertyPath, object>(path, mHolder.TryGetProperty(path, null)));
				mHolder.SetProperty(path, mPropertyBag[path]);
			}
		}

		public override void Undo()
		{
			for (int n = mOldValues.Count - 1; n >= 0; --n)
			{
				mHolder.SetProperty(mOldValues[n].Key, mOldValues[n].Value);
			}
		}
	}

	// The undo and redo stacks of one editor.
	public class OperationManager
	{
		private Editor mEditor;
		private List<Operation> mUndo = new List<Operation>();
		private List<Operation> mRedo = new List<Operation>();
		private Operation mCurrentOperation;
		private int mDepth;

		public OperationManager()
		{
		}

		public OperationManager(Editor editor)
		{
			mEditor = editor;
		}

		public Editor Editor
		{
			get { return mEditor; }
		}

		public Operation CurrentOperation
		{
			get { return mCurrentOperation; }
		}

		public bool CanUndo
		{
			get { return mUndo.Count > 0; }
		}

		public bool CanRedo
		{
			get { return mRedo.Count > 0; }
		}

		// The operation the next undo takes back.
		public Operation FirstUndo
		{
			get { return mUndo.Count > 0 ? mUndo[mUndo.Count - 1] : null; }
		}

		public Operation FirstRedo
		{
			get { return mRedo.Count > 0 ? mRedo[mRedo.Count - 1] : null; }
		}

		// An operation started while another is open (by a caller further up, e.g. a setter run
		// inside a gesture) joins it: the open operation is returned and one level deeper.
		public Operation StartOperation(string name)
		{
			if (mDepth++ > 0)
			{
				return mCurrentOperation;
			}
			mCurrentOperation = new Operation(this, name);
			System.Windows.Forms.Application.Idle += OnIdle;
			return mCurrentOperation;
		}

		// Closes one level of the open operation; true when the operation is to be done now (its
		// outermost level, or an operation no longer open).
		internal bool Close(Operation op)
		{
			if (op != mCurrentOperation || --mDepth > 0)
			{
				return op != mCurrentOperation;
			}
			Abandon();
			return true;
		}

		// A gesture's levels all open and close within one event: an operation still open when
		// the program waits for input again was left unrun (an exception, an early return) and
		// is dropped, so that it takes in no later edit.
		private void OnIdle(object sender, EventArgs e)
		{
			Abandon();
		}

		private void Abandon()
		{
			System.Windows.Forms.Application.Idle -= OnIdle;
			mCurrentOperation = null;
			mDepth = 0;
		}

		internal void Done(Operation op)
		{
			mUndo.Add(op);
			mRedo.Clear();
			if (mEditor != null)
			{
				mEditor.Modified++;
			}
		}

		public void Undo()
		{
			Operation op = FirstUndo;
			if (op == null)
			{
				return;
			}
			op.Undo();
			mUndo.RemoveAt(mUndo.Count - 1);
			mRedo.Add(op);
			if (mEditor != null)
			{
				mEditor.Modified--;
			}
		}

		public void Redo()
		{
			Operation op = FirstRedo;
			if (op == null)
			{
				return;
			}
			op.Do();
			mRedo.RemoveAt(mRedo.Count - 1);
			mUndo.Add(op);
			if (mEditor != null)
			{
				mEditor.Modified++;
			}
		}

		public void Clear()
		{
			mUndo.Clear();
			mRedo.Clear();
			Abandon();
		}
	}

	// Told before and after its operations are done or undone (to redraw and set the selection).
	public interface IOperationOriginator
	{
		void OnBeforeDoOperation(Operation op);
		void OnAfterDoOperation(Operation op);
		void OnBeforeUndoOperation(Operation op);
		void OnAfterUndoOperation(Operation op);
	}

	// A failure the program reports to the user as it is (no crash report).
	public class AppKitException : Exception
	{
		public AppKitException(string message) : base(message)
		{
		}
	}

	// Thrown by an edit that cannot be done (e.g. nothing to paste); reported to the user.
	public class OperationAppKitException : AppKitException
	{
		public OperationAppKitException(string message) : base(message)
		{
		}
	}
}
