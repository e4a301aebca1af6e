/*
 * Builds indented source text on a StringBuilder, applying tab indentation lazily. After each
 * newline the current level is recorded as tabs owed, and those tabs are written only when the
 * next text arrives, so Indent and Unindent called between lines still govern that line. Every
 * call returns the builder for chaining.
 */
using System;
using System.Text;

namespace EVDAFEN
{
	public class SourceStringBuilder {
		const char INDENT_CHARACTER = '\t';

		StringBuilder _builder = new StringBuilder();
		int _indentLevel = 0;
		/// <summary>
		/// Tabs owed before the next write. The countdown in AppendPendingIndents leaves it at -1,
		/// meaning mid-line, and nothing more is owed until a newline.
		/// </summary>
		int _pendingIndents = 0;
		
		/// <summary>
		/// Raising the level lifts the pending indent, so the current empty line also gets deeper;
		/// a line already begun (pending -1) keeps its indent.
		/// </summary>
		public SourceStringBuilder Indent() {
			++_indentLevel;
			if (_pendingIndents >= 0 && _pendingIndents < _indentLevel)
				_pendingIndents = _indentLevel;			
			return this;
		}

		/// <summary>
		/// Example: after AppendLine at level 2 (owing 2), Unindent lowers both the level and the
		/// owed tabs to 1, while a mid-line -1 stays untouched.
		/// </summary>
		public SourceStringBuilder Unindent() {
			--_indentLevel;
			if (_pendingIndents > _indentLevel)
				_pendingIndents = _indentLevel;			
			return this;
		}

		void AppendPendingIndents()
		{
			while (_pendingIndents-- > 0) {
				_builder.Append(INDENT_CHARACTER);
			}
		}

		public SourceStringBuilder AppendLine() {
			AppendPendingIndents();
			_builder.AppendLine();
			_pendingIndents = _indentLevel;
			return this;
		}

		public SourceStringBuilder AppendLine(string line)
		{
			AppendPendingIndents();
			_builder.AppendLine(line);
			_pendingIndents = _indentLevel;
			return this;
		}

		public SourceStringBuilder Append(string txt) {
			AppendPendingIndents();

			_builder.Append(txt);
			// Only the presence of a newline is checked, so text after a newline inside txt gets
			// no indent, but the next write does.
			if (txt.IndexOf('\n') >= 0) {
				_pendingIndents = _indentLevel;
			}
			return this;
		}

		public SourceStringBuilder Append(char c) {
			AppendPendingIndents();
			_builder.Append(c);
			if (c == '\n') {
				_pendingIndents = _indentLevel;
			}
			return this;
		}

		public SourceStringBuilder Append(int txt) {
			AppendPendingIndents();
			_builder.Append(txt);
			return this;
		}

		public SourceStringBuilder Append(double txt) {
			AppendPendingIndents();
			_builder.Append(txt);
			return this;
		}

		public SourceStringBuilder AppendFormat(string txt, params object[] args) {
			AppendPendingIndents();
			_builder.AppendFormat(txt, args);
			if (txt.IndexOf('\n') >= 0) {
				_pendingIndents = _indentLevel;
			}
			return this;
		}

		public SourceStringBuilder AppendFormat(string txt, object arg0) {
			AppendPendingIndents();
			_builder.AppendFormat(txt, arg0);
			if (txt.IndexOf('\n') >= 0) {
				_pendingIndents = _indentLevel;
			}
			return this;
		}

		public override string ToString()
		{
			return _builder.ToString();
		}
	}
}
