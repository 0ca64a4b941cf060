// Stand-in for SQLitePCLRaw's SQLCipher provider (not served here): hands every call on to
// SQLite3 Multiple Ciphers' provider (SQLite3MC.PCLRaw), an encrypting SQLite that honours
// PRAGMA key, so the app's database file is really encrypted.
using System;
using System.Runtime.CompilerServices;

namespace SQLitePCL
{
    public class SQLite3Provider_sqlcipher : ISQLite3Provider
    {
        /// <summary>
        /// Each member below passes its arguments unchanged to this provider and returns its
        /// result. The real SQLCipher provider calls the sqlcipher native library itself. So
        /// database and statement handles opened through this class belong to the SQLite3 Multiple
        /// Ciphers library and must go back through it.
        /// </summary>
        private readonly ISQLite3Provider provider = new SQLite3Provider_sqlite3mc();

        public SQLite3Provider_sqlcipher()
        {
            // sqlite-net sets its own provider when SQLiteConnection is first used; running its
            // type initializer now lets the caller's SetProvider with this one come last.
            RuntimeHelpers.RunClassConstructor(typeof(SQLite.SQLiteConnection).TypeHandle);
        }

        /// <summary>
        /// This returns the native library name of SQLite3 Multiple Ciphers, not the sqlcipher name
        /// the real provider reports.
        /// </summary>
        public string GetNativeLibraryName() => provider.GetNativeLibraryName();
        public int sqlite3_open(utf8z filename, out IntPtr db) => provider.sqlite3_open(filename, out db);
        public int sqlite3_open_v2(utf8z filename, out IntPtr db, int flags, utf8z vfs) => provider.sqlite3_open_v2(filename, out db, flags, vfs);
        public int sqlite3_close_v2(IntPtr db) => provider.sqlite3_close_v2(db);
        public int sqlite3_close(IntPtr db) => provider.sqlite3_close(db);
        public int sqlite3_enable_shared_cache(int enable) => provider.sqlite3_enable_shared_cache(enable);
        public void sqlite3_interrupt(sqlite3 db) => provider.sqlite3_interrupt(db);
        public int sqlite3__vfs__delete(utf8z vfs, utf8z pathname, int syncDir) => provider.sqlite3__vfs__delete(vfs, pathname, syncDir);
        public int sqlite3_threadsafe() => provider.sqlite3_threadsafe();
        /// <summary>
        /// The version and source id are those of the SQLite3 Multiple Ciphers build, not of
        /// SQLCipher.
        /// </summary>
        public utf8z sqlite3_libversion() => provider.sqlite3_libversion();
        public int sqlite3_libversion_number() => provider.sqlite3_libversion_number();
        public utf8z sqlite3_sourceid() => provider.sqlite3_sourceid();
        public long sqlite3_memory_used() => provider.sqlite3_memory_used();
        public long sqlite3_memory_highwater(int resetFlag) => provider.sqlite3_memory_highwater(resetFlag);
        public long sqlite3_soft_heap_limit64(long n) => provider.sqlite3_soft_heap_limit64(n);
        public long sqlite3_hard_heap_limit64(long n) => provider.sqlite3_hard_heap_limit64(n);
        public int sqlite3_status(int op, out int current, out int highwater, int resetFlag) => provider.sqlite3_status(op, out current, out highwater, resetFlag);
        public int sqlite3_db_readonly(sqlite3 db, utf8z dbName) => provider.sqlite3_db_readonly(db, dbName);
        public utf8z sqlite3_db_filename(sqlite3 db, utf8z att) => provider.sqlite3_db_filename(db, att);
        public utf8z sqlite3_errmsg(sqlite3 db) => provider.sqlite3_errmsg(db);
        public long sqlite3_last_insert_rowid(sqlite3 db) => provider.sqlite3_last_insert_rowid(db);
        public int sqlite3_changes(sqlite3 db) => provider.sqlite3_changes(db);
        public int sqlite3_total_changes(sqlite3 db) => provider.sqlite3_total_changes(db);
        public int sqlite3_get_autocommit(sqlite3 db) => provider.sqlite3_get_autocommit(db);
        public int sqlite3_busy_timeout(sqlite3 db, int ms) => provider.sqlite3_busy_timeout(db, ms);
        public int sqlite3_extended_result_codes(sqlite3 db, int onoff) => provider.sqlite3_extended_result_codes(db, onoff);
        public int sqlite3_errcode(sqlite3 db) => provider.sqlite3_errcode(db);
        public int sqlite3_extended_errcode(sqlite3 db) => provider.sqlite3_extended_errcode(db);
        public utf8z sqlite3_errstr(int rc) => provider.sqlite3_errstr(rc);
        public int sqlite3_prepare_v2(sqlite3 db, ReadOnlySpan<byte> sql, out IntPtr stmt, out ReadOnlySpan<byte> remain) => provider.sqlite3_prepare_v2(db, sql, out stmt, out remain);
        public int sqlite3_prepare_v3(sqlite3 db, ReadOnlySpan<byte> sql, UInt32 flags, out IntPtr stmt, out ReadOnlySpan<byte> remain) => provider.sqlite3_prepare_v3(db, sql, flags, out stmt, out remain);
        public int sqlite3_prepare_v2(sqlite3 db, utf8z sql, out IntPtr stmt, out utf8z remain) => provider.sqlite3_prepare_v2(db, sql, out stmt, out remain);
        public int sqlite3_prepare_v3(sqlite3 db, utf8z sql, UInt32 flags, out IntPtr stmt, out utf8z remain) => provider.sqlite3_prepare_v3(db, sql, flags, out stmt, out remain);
        public int sqlite3_step(sqlite3_stmt stmt) => provider.sqlite3_step(stmt);
        public int sqlite3_finalize(IntPtr stmt) => provider.sqlite3_finalize(stmt);
        public int sqlite3_reset(sqlite3_stmt stmt) => provider.sqlite3_reset(stmt);
        public int sqlite3_clear_bindings(sqlite3_stmt stmt) => provider.sqlite3_clear_bindings(stmt);
        public int sqlite3_stmt_status(sqlite3_stmt stmt, int op, int resetFlg) => provider.sqlite3_stmt_status(stmt, op, resetFlg);
        public utf8z sqlite3_sql(sqlite3_stmt stmt) => provider.sqlite3_sql(stmt);
        public IntPtr sqlite3_db_handle(IntPtr stmt) => provider.sqlite3_db_handle(stmt);
        public IntPtr sqlite3_next_stmt(sqlite3 db, IntPtr stmt) => provider.sqlite3_next_stmt(db, stmt);
        public int sqlite3_bind_zeroblob(sqlite3_stmt stmt, int index, int size) => provider.sqlite3_bind_zeroblob(stmt, index, size);
        public utf8z sqlite3_bind_parameter_name(sqlite3_stmt stmt, int index) => provider.sqlite3_bind_parameter_name(stmt, index);
        public int sqlite3_bind_blob(sqlite3_stmt stmt, int index, ReadOnlySpan<byte> blob) => provider.sqlite3_bind_blob(stmt, index, blob);
        public int sqlite3_bind_double(sqlite3_stmt stmt, int index, double val) => provider.sqlite3_bind_double(stmt, index, val);
        public int sqlite3_bind_int(sqlite3_stmt stmt, int index, int val) => provider.sqlite3_bind_int(stmt, index, val);
        public int sqlite3_bind_int64(sqlite3_stmt stmt, int index, long val) => provider.sqlite3_bind_int64(stmt, index, val);
        public int sqlite3_bind_null(sqlite3_stmt stmt, int index) => provider.sqlite3_bind_null(stmt, index);
        public int sqlite3_bind_text(sqlite3_stmt stmt, int index, ReadOnlySpan<byte> text) => provider.sqlite3_bind_text(stmt, index, text);
        public int sqlite3_bind_text16(sqlite3_stmt stmt, int index, ReadOnlySpan<Char> text) => provider.sqlite3_bind_text16(stmt, index, text);
        public int sqlite3_bind_text(sqlite3_stmt stmt, int index, utf8z text) => provider.sqlite3_bind_text(stmt, index, text);
        public int sqlite3_bind_parameter_count(sqlite3_stmt stmt) => provider.sqlite3_bind_parameter_count(stmt);
        public int sqlite3_bind_parameter_index(sqlite3_stmt stmt, utf8z strName) => provider.sqlite3_bind_parameter_index(stmt, strName);
        public utf8z sqlite3_column_database_name(sqlite3_stmt stmt, int index) => provider.sqlite3_column_database_name(stmt, index);
        public utf8z sqlite3_column_name(sqlite3_stmt stmt, int index) => provider.sqlite3_column_name(stmt, index);
        public utf8z sqlite3_column_origin_name(sqlite3_stmt stmt, int index) => provider.sqlite3_column_origin_name(stmt, index);
        public utf8z sqlite3_column_table_name(sqlite3_stmt stmt, int index) => provider.sqlite3_column_table_name(stmt, index);
        public utf8z sqlite3_column_text(sqlite3_stmt stmt, int index) => provider.sqlite3_column_text(stmt, index);
        public int sqlite3_data_count(sqlite3_stmt stmt) => provider.sqlite3_data_count(stmt);
        public int sqlite3_column_count(sqlite3_stmt stmt) => provider.sqlite3_column_count(stmt);
        public double sqlite3_column_double(sqlite3_stmt stmt, int index) => provider.sqlite3_column_double(stmt, index);
        public int sqlite3_column_int(sqlite3_stmt stmt, int index) => provider.sqlite3_column_int(stmt, index);
        public long sqlite3_column_int64(sqlite3_stmt stmt, int index) => provider.sqlite3_column_int64(stmt, index);
        public ReadOnlySpan<byte> sqlite3_column_blob(sqlite3_stmt stmt, int index) => provider.sqlite3_column_blob(stmt, index);
        public int sqlite3_column_bytes(sqlite3_stmt stmt, int index) => provider.sqlite3_column_bytes(stmt, index);
        public int sqlite3_column_type(sqlite3_stmt stmt, int index) => provider.sqlite3_column_type(stmt, index);
        public utf8z sqlite3_column_decltype(sqlite3_stmt stmt, int index) => provider.sqlite3_column_decltype(stmt, index);
        public int sqlite3_snapshot_get(sqlite3 db, utf8z schema, out IntPtr snap) => provider.sqlite3_snapshot_get(db, schema, out snap);
        public int sqlite3_snapshot_cmp(sqlite3_snapshot p1, sqlite3_snapshot p2) => provider.sqlite3_snapshot_cmp(p1, p2);
        public int sqlite3_snapshot_open(sqlite3 db, utf8z schema, sqlite3_snapshot snap) => provider.sqlite3_snapshot_open(db, schema, snap);
        public int sqlite3_snapshot_recover(sqlite3 db, utf8z name) => provider.sqlite3_snapshot_recover(db, name);
        public void sqlite3_snapshot_free(IntPtr snap) => provider.sqlite3_snapshot_free(snap);
        public sqlite3_backup sqlite3_backup_init(sqlite3 destDb, utf8z destName, sqlite3 sourceDb, utf8z sourceName) => provider.sqlite3_backup_init(destDb, destName, sourceDb, sourceName);
        public int sqlite3_backup_step(sqlite3_backup backup, int nPage) => provider.sqlite3_backup_step(backup, nPage);
        public int sqlite3_backup_remaining(sqlite3_backup backup) => provider.sqlite3_backup_remaining(backup);
        public int sqlite3_backup_pagecount(sqlite3_backup backup) => provider.sqlite3_backup_pagecount(backup);
        public int sqlite3_backup_finish(IntPtr backup) => provider.sqlite3_backup_finish(backup);
        public int sqlite3_blob_open(sqlite3 db, utf8z db_utf8, utf8z table_utf8, utf8z col_utf8, long rowid, int flags, out sqlite3_blob blob) => provider.sqlite3_blob_open(db, db_utf8, table_utf8, col_utf8, rowid, flags, out blob);
        public int sqlite3_blob_bytes(sqlite3_blob blob) => provider.sqlite3_blob_bytes(blob);
        public int sqlite3_blob_reopen(sqlite3_blob blob, long rowid) => provider.sqlite3_blob_reopen(blob, rowid);
        public int sqlite3_blob_write(sqlite3_blob blob, ReadOnlySpan<byte> b, int offset) => provider.sqlite3_blob_write(blob, b, offset);
        public int sqlite3_blob_read(sqlite3_blob blob, Span<byte> b, int offset) => provider.sqlite3_blob_read(blob, b, offset);
        public int sqlite3_blob_close(IntPtr blob) => provider.sqlite3_blob_close(blob);
        public int sqlite3_config_log(delegate_log func, object v) => provider.sqlite3_config_log(func, v);
        public void sqlite3_log(int errcode, utf8z s) => provider.sqlite3_log(errcode, s);
        public void sqlite3_commit_hook(sqlite3 db, delegate_commit func, object v) => provider.sqlite3_commit_hook(db, func, v);
        public void sqlite3_rollback_hook(sqlite3 db, delegate_rollback func, object v) => provider.sqlite3_rollback_hook(db, func, v);
        public void sqlite3_trace(sqlite3 db, delegate_trace func, object v) => provider.sqlite3_trace(db, func, v);
        public void sqlite3_profile(sqlite3 db, delegate_profile func, object v) => provider.sqlite3_profile(db, func, v);
        public void sqlite3_progress_handler(sqlite3 db, int instructions, delegate_progress func, object v) => provider.sqlite3_progress_handler(db, instructions, func, v);
        public void sqlite3_update_hook(sqlite3 db, delegate_update func, object v) => provider.sqlite3_update_hook(db, func, v);
        public int sqlite3_create_collation(sqlite3 db, byte[] name, object v, delegate_collation func) => provider.sqlite3_create_collation(db, name, v, func);
        public int sqlite3_create_function(sqlite3 db, byte[] name, int nArg, int flags, object v, delegate_function_scalar func) => provider.sqlite3_create_function(db, name, nArg, flags, v, func);
        public int sqlite3_create_function(sqlite3 db, byte[] name, int nArg, int flags, object v, delegate_function_aggregate_step func_step, delegate_function_aggregate_final func_final) => provider.sqlite3_create_function(db, name, nArg, flags, v, func_step, func_final);
        public int sqlite3_db_status(sqlite3 db, int op, out int current, out int highest, int resetFlg) => provider.sqlite3_db_status(db, op, out current, out highest, resetFlg);
        public void sqlite3_result_blob(IntPtr context, ReadOnlySpan<byte> val) => provider.sqlite3_result_blob(context, val);
        public void sqlite3_result_double(IntPtr context, double val) => provider.sqlite3_result_double(context, val);
        public void sqlite3_result_error(IntPtr context, ReadOnlySpan<byte> strErr) => provider.sqlite3_result_error(context, strErr);
        public void sqlite3_result_error(IntPtr context, utf8z strErr) => provider.sqlite3_result_error(context, strErr);
        public void sqlite3_result_int(IntPtr context, int val) => provider.sqlite3_result_int(context, val);
        public void sqlite3_result_int64(IntPtr context, long val) => provider.sqlite3_result_int64(context, val);
        public void sqlite3_result_null(IntPtr context) => provider.sqlite3_result_null(context);
        public void sqlite3_result_text(IntPtr context, ReadOnlySpan<byte> val) => provider.sqlite3_result_text(context, val);
        public void sqlite3_result_text(IntPtr context, utf8z val) => provider.sqlite3_result_text(context, val);
        public void sqlite3_result_zeroblob(IntPtr context, int n) => provider.sqlite3_result_zeroblob(context, n);
        public void sqlite3_result_error_toobig(IntPtr context) => provider.sqlite3_result_error_toobig(context);
        public void sqlite3_result_error_nomem(IntPtr context) => provider.sqlite3_result_error_nomem(context);
        public void sqlite3_result_error_code(IntPtr context, int code) => provider.sqlite3_result_error_code(context, code);
        public ReadOnlySpan<byte> sqlite3_value_blob(IntPtr p) => provider.sqlite3_value_blob(p);
        public int sqlite3_value_bytes(IntPtr p) => provider.sqlite3_value_bytes(p);
        public double sqlite3_value_double(IntPtr p) => provider.sqlite3_value_double(p);
        public int sqlite3_value_int(IntPtr p) => provider.sqlite3_value_int(p);
        public long sqlite3_value_int64(IntPtr p) => provider.sqlite3_value_int64(p);
        public int sqlite3_value_type(IntPtr p) => provider.sqlite3_value_type(p);
        public utf8z sqlite3_value_text(IntPtr p) => provider.sqlite3_value_text(p);
        public int sqlite3_stmt_isexplain(sqlite3_stmt stmt) => provider.sqlite3_stmt_isexplain(stmt);
        public int sqlite3_stmt_busy(sqlite3_stmt stmt) => provider.sqlite3_stmt_busy(stmt);
        public int sqlite3_stmt_readonly(sqlite3_stmt stmt) => provider.sqlite3_stmt_readonly(stmt);
        public int sqlite3_exec(sqlite3 db, utf8z sql, delegate_exec callback, object user_data, out IntPtr errMsg) => provider.sqlite3_exec(db, sql, callback, user_data, out errMsg);
        public int sqlite3_complete(utf8z sql) => provider.sqlite3_complete(sql);
        public int sqlite3_compileoption_used(utf8z sql) => provider.sqlite3_compileoption_used(sql);
        public utf8z sqlite3_compileoption_get(int n) => provider.sqlite3_compileoption_get(n);
        public int sqlite3_wal_autocheckpoint(sqlite3 db, int n) => provider.sqlite3_wal_autocheckpoint(db, n);
        public int sqlite3_wal_checkpoint(sqlite3 db, utf8z dbName) => provider.sqlite3_wal_checkpoint(db, dbName);
        public int sqlite3_wal_checkpoint_v2(sqlite3 db, utf8z dbName, int eMode, out int logSize, out int framesCheckPointed) => provider.sqlite3_wal_checkpoint_v2(db, dbName, eMode, out logSize, out framesCheckPointed);
        public int sqlite3_table_column_metadata(sqlite3 db, utf8z dbName, utf8z tblName, utf8z colName, out utf8z dataType, out utf8z collSeq, out int notNull, out int primaryKey, out int autoInc) => provider.sqlite3_table_column_metadata(db, dbName, tblName, colName, out dataType, out collSeq, out notNull, out primaryKey, out autoInc);
        public int sqlite3_set_authorizer(sqlite3 db, delegate_authorizer authorizer, object user_data) => provider.sqlite3_set_authorizer(db, authorizer, user_data);
        public int sqlite3_stricmp(IntPtr p, IntPtr q) => provider.sqlite3_stricmp(p, q);
        public int sqlite3_strnicmp(IntPtr p, IntPtr q, int n) => provider.sqlite3_strnicmp(p, q, n);
        public IntPtr sqlite3_malloc(int n) => provider.sqlite3_malloc(n);
        public IntPtr sqlite3_malloc64(long n) => provider.sqlite3_malloc64(n);
        public void sqlite3_free(IntPtr p) => provider.sqlite3_free(p);
        /// <summary>
        /// Keys are applied by SQLite3 Multiple Ciphers, whose default cipher scheme is not
        /// SQLCipher's. A file keyed here is therefore not in SQLCipher's format unless that scheme
        /// is chosen.
        /// </summary>
        public int sqlite3_key(sqlite3 db, ReadOnlySpan<byte> key) => provider.sqlite3_key(db, key);
        public int sqlite3_key_v2(sqlite3 db, utf8z dbname, ReadOnlySpan<byte> key) => provider.sqlite3_key_v2(db, dbname, key);
        public int sqlite3_rekey(sqlite3 db, ReadOnlySpan<byte> key) => provider.sqlite3_rekey(db, key);
        public int sqlite3_rekey_v2(sqlite3 db, utf8z dbname, ReadOnlySpan<byte> key) => provider.sqlite3_rekey_v2(db, dbname, key);
        public int sqlite3_load_extension(sqlite3 db, utf8z zFile, utf8z zProc, out utf8z pzErrMsg) => provider.sqlite3_load_extension(db, zFile, zProc, out pzErrMsg);
        public int sqlite3_initialize() => provider.sqlite3_initialize();
        public int sqlite3_shutdown() => provider.sqlite3_shutdown();
        public int sqlite3_limit(sqlite3 db, int id, int newVal) => provider.sqlite3_limit(db, id, newVal);
        public int sqlite3_config(int op) => provider.sqlite3_config(op);
        public int sqlite3_config(int op, int val) => provider.sqlite3_config(op, val);
        public int sqlite3_db_config(sqlite3 db, int op, utf8z val) => provider.sqlite3_db_config(db, op, val);
        public int sqlite3_db_config(sqlite3 db, int op, int val, out int result) => provider.sqlite3_db_config(db, op, val, out result);
        public int sqlite3_db_config(sqlite3 db, int op, IntPtr ptr, int int0, int int1) => provider.sqlite3_db_config(db, op, ptr, int0, int1);
        public int sqlite3_enable_load_extension(sqlite3 db, int enable) => provider.sqlite3_enable_load_extension(db, enable);
        public int sqlite3_win32_set_directory(int typ, utf8z path) => provider.sqlite3_win32_set_directory(typ, path);
        public int sqlite3_keyword_count() => provider.sqlite3_keyword_count();
        public int sqlite3_keyword_name(int i, out string name) => provider.sqlite3_keyword_name(i, out name);
        public IntPtr sqlite3_serialize(sqlite3 db, utf8z schema, out long size, int flags) => provider.sqlite3_serialize(db, schema, out size, flags);
        public int sqlite3_deserialize(sqlite3 db, utf8z schema, IntPtr data, long szDb, long szBuf, int flags) => provider.sqlite3_deserialize(db, schema, data, szDb, szBuf, flags);
    }
}
