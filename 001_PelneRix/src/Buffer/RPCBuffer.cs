#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using PelneRix.Utils;


#endregion

namespace PelneRix.Buffer
{
/*
 * Esta biblioteca conterá o componente do protocolo RPCDB, tácito com o componente que já
 * existe no Delphi zenbeNix.
 *
 * Este componente, especificamente, tem o intuito de tratar a mensagem de dados do protoloco
 * RPCDB recebida do servidor na Aplicação Mobile respeitando ao máximo possível o serviço
 * do componente similar em Delphi zenbeNix/apRPCDB.pas - TapRPCBuffer.
 *
 * Para que fosse possível replicar ao máximo o serviço de TapRPCBuffer, códigos-fonte estão sendo
 * convertidos do Pascal para C# da forma mais literal possível. Como Pascal é uma linguagem
 * mais primitiva, ela não provê toda a capacidade da API da plataforma .Net, causando códigos bem
 * longos, que podem parecer redundantes. Por exemplo, as funções da API Datetime e as conversões
 * de tipos Pascal para C#.
 */

/// <summary>
/// Conjunto de registros RPC tratados como um buffer de dados.
/// <para/>Este buffer pode ser ordenado para leitura (indo e voltando a vontade).
/// <para/>Enumerável por registro (<see cref="RPCRecord"/>).
/// </summary>
public class RPCBuffer : IEnumerable<RPCRecord>, IDisposable, IEquatable<RPCBuffer>
{
    #region Local constants

    #region RPC Reference Formats

    private static readonly CultureInfo RPC_FORMAT = generateRpcFormat();
    private static readonly CultureInfo BRAZIL_FORMAT = new CultureInfo("pt-BR", false);

    #endregion

    #region Text encoding

    private static readonly byte[] UTF_16_PREAMBLE = Encoding.Unicode.GetPreamble();
    private static readonly int UTF_16_PRE_LEN = UTF_16_PREAMBLE.Length;

    private static readonly byte[] UTF_8_PREAMBLE = Encoding.UTF8.GetPreamble();
    private static readonly int UTF_8_PRE_LEN = UTF_8_PREAMBLE.Length;

    #endregion

    #region Marshalling constants

    /// <summary>
    /// Constante para identificar o buffer no formato novo
    /// </summary>
    protected static readonly byte[] NEW_HEADER = {66, 85, 54, 52}; //'BU64'

    #endregion

    #endregion

    #region Protected variables

    /// <summary>
    /// Lista de registros.
    /// </summary>
    protected IBufferDataList _records;

    #endregion

    #region Private variables

    /// <summary>
    /// Lista de opções de ordenação.
    /// </summary>
    private RPCBufferSortList _sortList;

    /// <summary>
    /// Aponta para o índice do registro atual na lista sem ordenação.
    /// </summary>
    private int _recordPointer;

    /// <summary>
    /// O apontador está no início (antes do primeiro registro).
    /// </summary>
    private bool _hitBof;

    /// <summary>
    /// O apontador está ao final (após do último registro).
    /// </summary>
    private bool _hitEof;

    /// <summary>
    /// Objeto disposed?
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// Macros de nomes de campos (nome da macro para índice do campo).
    /// </summary>
    private readonly Dictionary<string, int> _fieldNameMacro =
        new Dictionary<string, int>(StringComparer.Create(CultureInfo.InvariantCulture, true));

    /// <summary>
    /// Macros de nomes de campos (índice do campo para nome da macro).
    /// </summary>
    internal readonly Dictionary<int, string> _fieldIndexMacro = new Dictionary<int, string>();

    #endregion

    #region Constructors and destructors

    /// <summary>
    /// Construtor.
    /// </summary>
    public RPCBuffer()
    {
        _records = newRecordCollection();
        _sortList = new RPCBufferSortList(this);
        // Field names start unset. They are created on first use by setFieldNameAndType, and
        // getFieldInfo returns null until then.
        fieldNames = null;
        currentSort = null;
        // A pointer of -1 means "before the first record". currentRecord moves it to the first
        // record when data exists.
        _recordPointer = -1;
        // Each accessor object keeps a reference back to this buffer and always works on its
        // current record.
        fieldName = new RPCFieldNameProperty
        {
            _bufferOwner = this
        };
        fieldType = new RPCFieldTypeProperty
        {
            _bufferOwner = this
        };
        fieldSize = new RPCFieldSizeProperty
        {
            _bufferOwner = this
        };
        fieldAsString = new RPCFieldAsStrProperty
        {
            _bufferOwner = this
        };
        fieldAsInt = new RPCFieldAsIntProperty
        {
            _bufferOwner = this
        };
        fieldAsInt64 = new RPCFieldAsInt64Property
        {
            _bufferOwner = this
        };
        fieldAsWord = new RPCFieldAsWordProperty
        {
            _bufferOwner = this
        };
        fieldAsByte = new RPCFieldAsByteProperty
        {
            _bufferOwner = this
        };
        fieldAsCardinal = new RPCFieldAsCardinalProperty
        {
            _bufferOwner = this
        };
        fieldAsBool = new RPCFieldAsBoolProperty
        {
            _bufferOwner = this
        };
        fieldAsFloat = new RPCFieldAsFloatProperty
        {
            _bufferOwner = this
        };
        fieldAsDate = new RPCFieldAsDateProperty
        {
            _bufferOwner = this
        };
        fieldAsTime = new RPCFieldAsTimeProperty
        {
            _bufferOwner = this
        };
        fieldAsDateTime = new RPCFieldAsDateTimeProperty
        {
            _bufferOwner = this
        };
        fieldAsVariant = new RPCFieldAsVariantProperty
        {
            _bufferOwner = this
        };
        fieldAsByteArray = new RPCFieldAsByteArrayProperty
        {
            _bufferOwner = this
        };
    }

    #endregion

    #region Protected behavior

    /// <summary>
    /// Cria a instância de um registro usado pelo collection de registros.
    /// </summary>
    protected virtual RPCRecord newRecordInstance()
    {
        return new RPCRecord(this);
    }

    /// <summary>
    /// Cria a collection de registros.
    /// </summary>
    /// 
    /// <returns>Uma lista de registros.</returns>
    protected virtual IBufferDataList newRecordCollection()
    {
        return new BufferDataList();
    }

    #endregion

    #region Records and IEnumerable

    /// <summary>
    /// Verifica se o buffer tem algum dado.
    /// </summary>
    public bool hasData
    {
        get => _records.count > 0;
        set
        {
            if (!value)
            {
                clear();
            }
        }
    }

    /// <summary>
    /// Enumerador de <see cref="RPCRecord"/>.
    /// </summary>
    public IEnumerator<RPCRecord> GetEnumerator()
    {
        //Considerar a opção de ordenação atual:
        var sort = currentSort?._dataList.GetEnumerator();
        // Enumeration follows the current sort when there is one, otherwise storage order.
        return sort == null
            ? _records.GetEnumerator()
            : sort.Value;
    }

    /// <inheritdoc/>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    #region Local error situation

    /// <summary>
    /// Aciona um erro ao tratar o buffer de faltas para a aplicação mobile.
    /// </summary>
    /// 
    /// <param name="pMsg">Mensagem a ser informada na exceção</param>
    /// <param name="pArgs">Lista de parâmetros para serem inseridos na mensagem (interpolação de string).</param>
    /// 
    /// <exception cref="EBufferError">Exceção de erro no tratamento do buffer.</exception>
    protected internal void raiseError(string pMsg, params object[] pArgs)
    {
        throw new EBufferError(pMsg, this, pArgs);
    }

    #endregion

    #region Dynamic field name/type relationship

    /// <summary>
    /// Nomes dos campos e seus tipos (para poder tornar as listas ordenáveis e trazer o tipo vindo do banco de dados).
    /// </summary>
    internal RPCFieldNames fieldNames { get; private set; }

    #endregion

    #region Sorting handler

    /// <summary>
    /// Quantidade de registros do buffer.
    /// </summary>
    public int recordCount => _records.count;


    /// <summary>
    /// Ordenação de registros sendo usada atualmente.
    /// </summary>
    public RPCBufferSort currentSort { get; private set; }

    /// <summary>
    /// Nome da ordenação para ser usada atualmente.
    /// <para/>Informa uma string vazia quando não há ordenação.
    /// </summary>
    public string currentSortName
    {
        get => currentSort?.sortName ?? "";
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                currentSort = null;
            }
            else
            {
                // An unknown sort name raises EBufferError. A blank name clears the sort.
                var s = _sortList[value];
                if (s == null)
                {
                    raiseError("\"{0}\" is not a valid sort name.", value);
                }

                currentSort = s;
            }
        }
    }


    /// <summary>
    /// Cria uma nova forma de ordenação.
    /// O último sort criado é definido automaticamente como sort atual.
    /// </summary>
    /// 
    /// <param name="pSortName">Nome da forma de ordenação.</param>
    /// <param name="pKeys">Índices da chave.</param>
    /// <param name="pAscending">Informa se é crescente.</param>
    /// <param name="pCaseSensitive">Diferencia maiúsculas e minúsculas.</param>
    /// <param name="pIgnoreDuplicates">Verifica se existe índices duplicados para inserir.</param>
    /// 
    /// <exception cref="EBufferError">Exceção de erro no tratamento do buffer.</exception>
    public void sort(string pSortName, int[] pKeys, bool pAscending = true, bool pCaseSensitive = false,
        bool pIgnoreDuplicates = false)
    {
        // Every new sort becomes the current one right away.
        currentSort = _sortList.addSort(pSortName, pKeys, pAscending, pCaseSensitive, pIgnoreDuplicates);
    }

    /// <summary>
    /// Remove uma forma de ordenação.
    /// </summary>
    /// 
    /// <param name="pSortName">Nome da forma de ordenação.</param>
    /// 
    /// <exception cref="EBufferError">Exceção de erro no tratamento do buffer.</exception>
    public bool removeSort(string pSortName)
    {
        var sort = _sortList[pSortName];
        if (sort == null)
        {
            raiseError("\"{0}\" is not a valid sort name.", pSortName);
        }

        // The current sort is dropped before deletion, so no navigation refers to a removed sort.
        if (sort == currentSort)
        {
            currentSort = null;
        }

        return _sortList.deleteSort(pSortName);
    }

    /// <summary>
    /// Remove ordenação pelo índice.
    /// </summary>
    /// <param name="pSortIndex">Índice do objetos</param>
    /// 
    /// <exception cref="EBufferError">Exceção de erro no tratamento do buffer.</exception>
    public bool removeSort(int pSortIndex)
    {
        var sort = _sortList[pSortIndex];
        if (sort == null)
        {
            raiseError("\"{0}\" is not a valid sort index.", pSortIndex);
        }

        if (sort == currentSort)
        {
            currentSort = null;
        }

        return _sortList.deleteSort(pSortIndex);
    }

    #endregion

    #region Record seek

    /// <summary>
    /// Posiciona o apontador no registro baseado na sequência atual.
    /// </summary>
    /// 
    /// <param name="pRecNo">Número do registro.</param>
    internal void seek(int pRecNo)
    {
        // A number past the end leaves the pointer at recordCount, and a negative one leaves it at
        // -1. Both flags are true when there is no data.
        if (pRecNo >= 0 && pRecNo < recordCount)
        {
            _recordPointer = pRecNo;
            _hitBof = false;
            _hitEof = false;
        }
        else if (pRecNo >= recordCount)
        {
            _recordPointer = recordCount;
            _hitBof = !hasData;
            _hitEof = true;
        }
        else
        {
            _recordPointer = -1;
            _hitBof = true;
            _hitEof = !hasData;
        }
    }

    #endregion

    #region Buffer data cycle

    /// <summary>
    /// Apaga o buffer inteiro, liberando toda a memória.
    /// <para/>Também limpa a ordenação atual.
    /// </summary>
    private void clear()
    {
        // The current sort is dropped before removal so no navigation uses a sort while its
        // records are being deleted.
        currentSort = null;
        // Records are removed from the last one down, so removeRecord never has to renumber the
        // later records.
        while (recordCount > 0)
        {
            removeRecord(recordCount - 1);
        }

        _sortList.clear();
        _recordPointer = -1;
    }

    /// <summary>
    /// Destrói a lista de informações dos nomes dos campos;
    /// </summary>
    private void freeFieldNames()
    {
        clearFieldNameMacros();
        fieldNames?.Clear();
        fieldNames = null;
    }

    #endregion

    #region Field referencing name and type

    /// <summary>
    /// Usado dentro do <see cref="RPCBuffer.fieldName"/>
    /// </summary>
    private string getFieldName(int pIndex)
    {
        var info = getFieldInfo(pIndex);
        return info?.fieldName;
    }

    /// <summary>
    /// Pega o número do índice de acordo com o nome do campo..
    /// </summary>
    /// 
    /// <param name="pName">Nome do campo.</param>
    /// 
    /// <returns>Índice do campo (-1 caso não exista).</returns>
    public int fieldIndexByName(string pName)
    {
        return internalGetFieldIndexByName(pName, false);
    }

    /// <summary>
    /// Usado dentro do <see cref="RPCBuffer.fieldType"/>.
    /// </summary>
    private RPCFieldType getFieldType(int pIndex)
    {
        // Reading a type needs data, because currentRecord raises EBufferError on an empty buffer.
        return currentRecord[pIndex].fieldType;
    }

    /// <summary>
    /// Usado dentro do <see cref="RPCBuffer.fieldType"/>.
    /// </summary>
    private RPCFieldType getFieldType(string pName)
    {
        return currentRecord[pName].fieldType;
    }

    /// <summary>
    /// Usado dentro do <see cref="RPCBuffer.fieldType"/>.
    /// <para/>Redimenciona o campo e o tipo conforme o necessário.
    /// </summary>
    private void setFieldType(int pIndex, RPCFieldType pType)
    {
        // Changing a type needs data, because the field belongs to the current record.
        if (!hasData)
        {
            raiseError("No data available.");
        }

        // When the type changes, the new field is inserted at pIndex, which moves the old field to
        // pIndex + 1. The value is copied into the new field, then the old one is deleted. If the
        // copy fails, the inserted field is removed again so the record keeps its original layout.
        if (getFieldType(pIndex) != pType)
        {
            var oldField = currentRecord[pIndex];
            var newField = currentRecord.addField(pType, pIndex);
            try
            {
                setFieldFromField(newField, oldField);
                currentRecord.deleteField(pIndex + 1);
            }
            catch
            {
                currentRecord.deleteField(pIndex);
                throw;
            }
        }
    }

    /// <summary>
    /// Usado dentro do <see cref="RPCBuffer.fieldType"/>.
    /// <para/>Redimenciona o campo e o tipo conforme o necessário.
    /// </summary>
    private void setFieldType(string pName, RPCFieldType pType)
    {
        setFieldType(internalGetFieldIndexByName(pName, true), pType);
    }

    /// <summary>
    /// Usado dentro do <see cref="RPCBuffer.fieldSize"/>
    /// </summary>
    private long getFieldSize(int pIndex)
    {
        var field = currentRecord[pIndex];
        return field.getFieldSize();
    }

    /// <summary>
    /// Usado dentro do <see cref="RPCBuffer.fieldSize"/>
    /// </summary>
    private long getFieldSize(string pName)
    {
        return getFieldSize(internalGetFieldIndexByName(pName, true));
    }

    /// <summary>
    /// Pega ou redefine o nome do campo de acordo com o índice.
    /// </summary>
    public RPCFieldNameProperty fieldName { get; }

    /// <summary>
    /// Pega ou redefine o tipo do campo (por índice ou nome).
    /// </summary>
    public RPCFieldTypeProperty fieldType { get; }

    /// <summary>
    /// Pega o tamanho do campo (por índice ou nome).
    /// </summary>
    public RPCFieldSizeProperty fieldSize { get; }


    /// <summary>
    /// Permite referenciar um campo pelo nome sempre que for usado como "%MACRO%".
    /// </summary>
    /// 
    /// <param name="pMacroName">Nome da macro (sem %%).</param>
    /// <param name="pFieldName">Nome do campo na buffer</param>
    /// 
    /// <returns>Informa se a macro foi adicionada.</returns>
    public bool addFieldMacro(string pMacroName, string pFieldName)
    {
        var index = internalGetFieldIndexByName(pFieldName, false);
        return addFieldMacro(pMacroName, index);
    }

    /// <summary>
    /// Permite referenciar um campo pelo nome sempre que for usado como "%MACRO%".
    /// </summary>
    /// 
    /// <param name="pMacroName">Nome da macro (sem %%).</param>
    /// <param name="pFieldIndex">Índice do campo.</param>
    /// 
    /// <returns>Informa se a macro foi adicionada.</returns>
    public bool addFieldMacro(string pMacroName, int pFieldIndex)
    {
        // A negative index, for example when addFieldMacro was given an unknown field name, or a
        // macro name that is already used, leaves both maps unchanged and returns false. Macro
        // names are compared without regard to case.
        if (pFieldIndex >= 0 && !_fieldNameMacro.ContainsKey(pMacroName))
        {
            _fieldNameMacro[pMacroName] = pFieldIndex;
            // Only one macro is kept per field index. Adding a second macro for the same index
            // replaces the reverse entry, while the first name still resolves forward.
            _fieldIndexMacro[pFieldIndex] = pMacroName;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Remove a macro de campo.
    /// </summary>
    /// 
    /// <param name="pMacroName">Nome da macro.</param>
    /// 
    /// <returns>Informa se a macro foi removida.</returns>
    public bool removeFieldNameMacro(string pMacroName)
    {
        if (_fieldNameMacro.TryGetValue(pMacroName, out var fieldIndex))
        {
            // Both maps are updated together so a lookup by name and a lookup by index stay
            // consistent.
            _fieldIndexMacro.Remove(fieldIndex);
            _fieldNameMacro.Remove(pMacroName);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Deleta todas as macros da lista.
    /// </summary>
    public void clearFieldNameMacros()
    {
        _fieldNameMacro.Clear();
        _fieldIndexMacro.Clear();
    }


    /// <summary>
    /// Faz a busca de um nome de campo (pode resultar em uma exceção).
    /// </summary>
    /// <param name="pName">Nome do campo.</param>
    /// <param name="pRaiseError">Lança erro quando o campo não existe?</param>
    /// <returns></returns>
    internal int internalGetFieldIndexByName(string pName, bool pRaiseError)
    {
        if (!string.IsNullOrWhiteSpace(pName))
        {
            //Verificando se usa macro:
            if (pName.StartsWith("%") && pName.EndsWith("%"))
            {
                var macro = pName.Substring(1, pName.Length - 2);
                if (_fieldNameMacro.TryGetValue(macro, out var macroFieldIndex))
                {
                    return macroFieldIndex;
                }
            }

            if (int.TryParse(pName, out var numIndex) && numIndex >= 0)
            {
                return numIndex;
            }

            // Names are matched after trimming, because setFieldNameAndType stores the trimmed
            // form.
            if (fieldNames != null && fieldNames.TryGetValue(pName.Trim(), out var fi))
            {
                return fi.index;
            }
        }

        if (pRaiseError)
        {
            // A null name is reported as "" in the error message.
            raiseError("Field name \"{0}\" not found.", pName ?? "");
        }

        //Não achou:
        return -1;
    }


    /// <summary>
    /// Usado dentro do <see cref="RPCBuffer.fieldName"/>.
    /// </summary>
    private void setFieldName(int pIndex, string pName)
    {
        setFieldNameAndType(pIndex, pName, RPCFieldType.dtNotTyped, null);
    }

    /// <summary>
    /// Cria um novo nome de campo com o respectivo tipo (com ou sem informações extras).
    /// <para/>Os objetos <see cref="RPCFieldNameInfo"/> são imutáveis, portanto caso já exista 
    /// um elemento com o mesmo nome, ele será expurgado da lista (expurga também referente ao índice).
    /// </summary>
    /// 
    /// <param name="pIndex">Índice do campo.</param>
    /// <param name="pName">Nome do campo.</param>
    /// <param name="pType">Tipo do campo.</param>
    /// <param name="pExtraInfo">Informação extra do campo.</param>
    public void setFieldNameAndType(int pIndex, string pName, RPCFieldType pType, in RPCFieldExtraInfo? pExtraInfo = null)
    {
        if (pName == null)
        {
            raiseError("Not a valid field name.");
        }

        if (pIndex < 0)
        {
            raiseError("Not a valid field index.");
        }

        //Criando o conjunto de nomes dos campos:
        if (fieldNames == null)
        {
            fieldNames = new RPCFieldNames();
        }

        // A name already in use at another index is an error. Using it again at the same index
        // keeps the stored info unchanged.
        if (fieldNames.TryGetValue(pName.Trim(), out var oldInfo))
        {
            if (oldInfo.index != pIndex)
            {
                raiseError("Field name \"{0}\" already exists.", oldInfo.fieldName);
            }
        }
        else
        {
            //Verificando se o índice já foi cadastrado antes:
            var replaced = false;
            // A new name at an index that is already named takes the place of the old key. The
            // loop stops at the first match, which avoids changing the dictionary while it is
            // being enumerated.
            foreach (var fi in fieldNames)
            {
                if (fi.Value.index == pIndex)
                {
                    oldInfo = new RPCFieldNameInfo(pName.Trim(), pIndex, fi.Value.fieldType, fi.Value.extraInfo);
                    replaced = true;
                    fieldNames.Remove(fi.Key);
                    break;
                }
            }

            if (!replaced) //novo campo:
            {
                oldInfo = new RPCFieldNameInfo(pName.Trim(), pIndex, pType, pExtraInfo);
            }

            fieldNames.Add(pName.Trim(), oldInfo);
        }
    }

    /// <summary>
    /// Tenta encontrar a informação de tipo/nome do campo de acordo com o índice do campo.
    /// </summary>
    /// 
    /// <param name="pIndex">Índice do campo na collection.</param>
    /// 
    /// <returns>Informações do campo ou null.</returns>
    public RPCFieldNameInfo? getFieldInfo(int pIndex)
    {
        if (fieldNames == null)
        {
            return null;
        }

        foreach (var fi in fieldNames)
        {
            if (fi.Value.index == pIndex)
            {
                return fi.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Usado por TRPCDatabase para oferecer a memória para nomes dos campos e tipos.
    /// </summary>
    /// 
    /// <param name="pName">Nome do campo.</param>
    /// <param name="pType">Tipo do campo.</param>
    /// <param name="pExtraInfo">Informação extra.</param>
    public void addFieldNameAndType(string pName, RPCFieldType pType, in RPCFieldExtraInfo? pExtraInfo)
    {
        // The next index is the current number of names. With 3 names defined, the new field gets
        // index 3.
        var c = fieldNames?.Count ?? 0;
        setFieldNameAndType(c, pName, pType, pExtraInfo);
    }

    #endregion

    #region Buffer content methods

    /// <summary>
    /// Apaga todo o buffer atual.
    /// </summary>
    /// <param name="pClearFieldName">Remove a informação (memória) de nomes e tipos dos campos?</param>
    public void rewrite(bool pClearFieldName = false)
    {
        clear();
        if (pClearFieldName)
        {
            freeFieldNames();
        }
    }

    #endregion

    #region Updating fields

    /// <summary>
    /// Reescreve: Trabalha para contemplar as alterações a beingUpdateField:
    /// <para/>- chama o notifyChanging para o parent remover as informações sobre os campos das ordenações das classificações.
    /// <para/>- move o campo de acordo com o index na estrutura da classificação.
    /// </summary>
    /// 
    /// <param name="pField">Campo a ser reposicionado nos sorts (backup para 'endUpdateField')</param>
    /// 
    /// <returns>A lista contendo os objetos <see cref="RPCBufferSort"/> atualizados.</returns>
    internal List<RPCBufferSort> beginUpdateField(RPCField pField)
    {
        List<RPCBufferSort> updatedBufferSortList = null;

        var field = pField.fieldIndex;
        var rec = pField.record;

        // The record is told before the sort entries are taken out, and endUpdateField puts them
        // back afterwards. A field write must always be bracketed by both calls, or the sorts keep
        // stale key positions.
        rec.notifyChanging(field);

        // The sorts taken out for the change are collected in the list so that endUpdateField puts
        // back exactly those.
        _sortList.beginUpdateIndex(field, rec, ref updatedBufferSortList); 

        return updatedBufferSortList;
    }

    /// <summary>
    /// método que trabalha para contemplar as alterações a beingUpdateField.
    /// <para/>- chama o <see cref="RPCRecord.notifyChanged(int)"/> para o <see cref="RPCRecord"/> inserir as informações sobre o campo nos índices das ordenações.
    /// </summary>
    /// <param name="pField">Campo a ser colocado nos sorts.</param>
    /// <param name="pList">A lista contendo os objetos Sorts atualizados.</param>
    internal void endUpdateField(RPCField pField, List<RPCBufferSort> pList)
    {
        var field = pField.fieldIndex;
        var record = pField.record;
        record.notifyChanged(field);
        _sortList.endUpdateIndex(record, pList);
    }

    #endregion

    #region Jumping between records

    /// <summary>
    /// Pega um registro de acordo com o índice.
    /// </summary>
    public RPCRecord getRecord(int pIndex)
    {
        return _records[pIndex];
    }

    /// <summary>
    /// Pega o registro atual.
    /// </summary>
    public RPCRecord currentRecord
    {
        get
        {
            if (!hasData)
            {
                raiseError("No data available.");
            }

            // A negative pointer, before the first record, is moved to the first record before
            // reading, so currentRecord never reads index -1 while data exists.
            if (_recordPointer < 0)
            {
                first();
            }

            return getRecord(_recordPointer);
        }
    }


    /// <summary>
    /// Recupera a posição do registro para passar por <see cref="gotoBookmark(RPCBufferBookMark)"/>.
    /// </summary>
    public RPCBufferBookMark getBookmark()
    {
        // The position stored is the item index in the current sort when there is one, otherwise
        // the raw record pointer. The sort's position in the sort list is stored with it.
        return new RPCBufferBookMark(currentSort?.currentItemIndex ?? _recordPointer, _sortList.indexOfSort(currentSort));
    }

    /// <summary>
    /// Vai pro registro pego por <see cref="getBookmark"/>.
    /// </summary>
    /// 
    /// <param name="pBookmark">Indica a posição do registro.</param>
    public void gotoBookmark(in RPCBufferBookMark pBookmark)
    {
        // A non-negative sort index makes that sort current again and restores its item position.
        // Otherwise the raw record pointer is used and any current sort is dropped.
        if (pBookmark.currentIndex >= 0)
        {
            currentSort = _sortList[pBookmark.currentIndex];
            currentSort.currentItemIndex = pBookmark.recordPointer;
            seek(currentSort.currentRecordPointer);
        }
        else
        {
            //jumpTo:
            jumpTo(pBookmark.recordPointer);
        }
    }

    /// <summary>
    /// Vai pro registro indicado pelo seu índice.
    /// </summary>
    /// 
    /// <param name="pRecNo">Índice do registro.</param>
    /// 
    /// <returns>Informa se o registro existe.</returns>
    public bool jumpTo(int pRecNo)
    {
        if (hasData && 0 <= pRecNo && pRecNo < recordCount)
        {
            // Jumping by raw index drops the current sort, so later next and prior calls follow
            // storage order. Out-of-range numbers change nothing and return false.
            currentSort = null;
            _recordPointer = pRecNo;
            _hitBof = false;
            _hitEof = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Vai para o registro de uma ordenação indicada de acordo com o índice.
    /// </summary>
    /// 
    /// <param name="pRecNo">Número do registro.</param>
    /// <param name="pSortName">Nome da ordenação.</param>
    /// 
    /// <returns>Informa se o registro existe.</returns>
    public bool indexJumpTo(int pRecNo, string pSortName)
    {
        if (string.IsNullOrWhiteSpace(pSortName))
        {
            raiseError("SortName must be informed.");
        }

        if (hasData && 0 <= pRecNo && pRecNo < recordCount)
        {
            // Setting currentSortName raises EBufferError for an unknown sort name. The range
            // check uses the record count, and the sort's entry count is not checked.
            currentSortName = pSortName;
            currentSort.currentItemIndex = pRecNo;
            seek(currentSort.currentRecordPointer);
            return true;
        }

        return false;
    }

    #endregion

    #region Buffer Iteration methods

    /// <summary>
    /// Informa se está no início do buffer.
    /// </summary>
    public bool bof => currentSort != null ? currentSort.currentItemIndex < 0 : _hitBof;

    /// <summary>
    /// Informa se está no fim do buffer.
    /// </summary>
    public bool eof =>
        currentSort != null
            ? !hasData || !(currentSort.count > currentSort.currentItemIndex)
            : _hitEof;

    /// <summary>
    /// Vai para o primeiro registro.
    /// </summary>
    public void first()
    {
        if (hasData)
        {
            if (currentSort == null)
            {
                _recordPointer = 0;
                _hitBof = true;
                _hitEof = false;
            }
            else
            {
                currentSort.first();
            }
        }
        else
        {
            _recordPointer = -1;
            _hitBof = true;
            _hitEof = true;
        }
    }

    /// <summary>
    /// Vai para o registro anterior.
    /// </summary>
    public void prior()
    {
        if (hasData)
        {
            if (currentSort == null)
            {
                _hitEof = false;
                // Without a sort, moving back from the first record keeps the pointer at 0 and
                // sets bof, so currentRecord stays valid.
                if (--_recordPointer < 0)
                {
                    _recordPointer = 0;
                    _hitBof = true;
                }
            }
            else
            {
                currentSort.prior();
            }
        }
        else
        {
            _recordPointer = -1;
            _hitBof = true;
            _hitEof = true;
        }
    }

    /// <summary>
    /// Vai para o próximo registro.
    /// </summary>
    public void next()
    {
        if (hasData)
        {
            if (currentSort == null)
            {
                _hitBof = false;
                // Moving past the last record keeps the pointer on the last record and sets eof.
                // Loops have to check eof instead of comparing the pointer with recordCount.
                if (++_recordPointer >= recordCount)
                {
                    _recordPointer = recordCount - 1;
                    _hitEof = true;
                }
            }
            else
            {
                currentSort.next();
            }
        }
        else
        {
            _recordPointer = -1;
            _hitBof = true;
            _hitEof = true;
        }
    }

    /// <summary>
    /// Vai para o último registro.
    /// </summary>
    public void last()
    {
        if (hasData)
        {
            if (currentSort == null)
            {
                _recordPointer = recordCount - 1;
                _hitBof = false;
                _hitEof = true;
            }
            else
            {
                currentSort.last();
            }
        }
        else
        {
            _recordPointer = -1;
            _hitBof = true;
            _hitEof = true;
        }
    }

    /// <summary>
    /// Retorna o número do registro ativo.
    /// </summary>
    public int recNo => hasData ? _recordPointer : 0;

    #endregion

    #region Update or read fields of current record

    /// <summary>
    /// Retorna o número de campos do registro atual.
    /// </summary>
    public int fieldCount => hasData ? currentRecord.fieldCount : 0;

    /// <summary>
    /// Faz a alteração do campo de acordo com o tipo/tamanho informado.
    /// <para/>O campo informado pode ser substituído.
    /// </summary>
    /// 
    /// <param name="pField">Campo a ser respeitado e/ou substituído.</param>
    /// <param name="pFieldType">Tipo do novo campo.</param>
    /// <param name="pFieldIndex">Índice do campo.</param>
    /// <param name="pFieldSize">Tamanho do campo.</param>
    public void adjustFieldTypeAndSize(ref RPCField pField, RPCFieldType pFieldType, int pFieldIndex, long pFieldSize = 0)
    {
        // Type and size are changed on the current record, and pField refers to the new field
        // afterwards.
        currentRecord.adjustFieldSizeAndType(ref pField, pFieldType, pFieldIndex, pFieldSize);
    }
    #endregion

    #region Field referencing as type directly

    /// <summary>
    /// Pega o valor do campo atual como string..
    /// </summary>
    public RPCFieldAsStrProperty fieldAsString { get; }


    /// <summary>
    /// Pega o valor do campo atual como inteiro.
    /// </summary>
    public RPCFieldAsIntProperty fieldAsInt { get; }

    /// <summary>
    /// Pega o valor do campo atual como large Integer.
    /// </summary>
    public RPCFieldAsInt64Property fieldAsInt64 { get; }

    /// <summary>
    /// Pega ou redefine o valor do campo atual como cardinal.
    /// </summary>
    public RPCFieldAsCardinalProperty fieldAsCardinal { get; }

    /// <summary>
    /// Pega ou redefine o valor do campo atual como word.
    /// </summary>
    public RPCFieldAsWordProperty fieldAsWord { get; }

    /// <summary>
    /// Pega ou redefine o valor do campo atual como byte.
    /// </summary>
    public RPCFieldAsByteProperty fieldAsByte { get; }

    /// <summary>
    /// Pega ou redefine o valor do campo atual como float.
    /// </summary>
    public RPCFieldAsFloatProperty fieldAsFloat { get; }
    /// <summary>
    /// Pega ou redefine o valor do campo atual como data.
    /// </summary>
    public RPCFieldAsDateProperty fieldAsDate { get; }

    /// <summary>
    /// Pega ou redefine o valor do campo atual como time.
    /// </summary>
    public RPCFieldAsTimeProperty fieldAsTime { get; }

    /// <summary>
    /// Pega ou redefine o valor do campo atual como datetime.
    /// </summary>
    public RPCFieldAsDateTimeProperty fieldAsDateTime { get; }

    /// <summary>
    /// Pega ou redefine o valor do campo atual como booleano.
    /// </summary>
    public RPCFieldAsBoolProperty fieldAsBool { get; }

    /// <summary>
    /// Pega ou redefine o valor do campo atual como array de bytes.
    /// </summary>
    public RPCFieldAsByteArrayProperty fieldAsByteArray { get; }

    /// <summary>
    /// Pega ou redefine o valor do campo atual como variante.
    /// </summary>
    public RPCFieldAsVariantProperty fieldAsVariant { get; }


    /// <summary>
    /// Procura por um valor de campo vazio (parecido com o fieldValueIsEmpty).
    /// </summary>
    /// 
    /// <param name="pIndex">Índice do campo desejado.</param>
    public bool fieldValueIsEmpty(int pIndex)
    {
        // Empty means the type's zero value. Dates are empty when their float value is 0, booleans
        // when false, and blobs when their size is 0.
        switch (fieldType[pIndex])
        {
            case RPCFieldType.dtNotTyped:
            case RPCFieldType.dtString:
                return string.IsNullOrEmpty(fieldAsString[pIndex]);
            case RPCFieldType.dtBlob:
            case RPCFieldType.dtByteArray:
            case RPCFieldType.dtObject:
                return fieldSize[pIndex] == 0;
            case RPCFieldType.dtInteger:
            case RPCFieldType.dtWord:
            case RPCFieldType.dtByte:
                return fieldAsInt[pIndex] == 0;
            case RPCFieldType.dtLargeint:
                return fieldAsInt64[pIndex] == 0;
            case RPCFieldType.dtDateTime:
            case RPCFieldType.dtExtended:
            case RPCFieldType.dtCurrency:
            case RPCFieldType.dtTime:
            case RPCFieldType.dtDate:
                return fieldAsFloat[pIndex] == 0;
            case RPCFieldType.dtBoolean:
                return !fieldAsBool[pIndex];
            case RPCFieldType.dtVariant:
                return fieldAsVariant[pIndex] == null;
            default:
                return false;
        }
    }


    /// <summary>
    /// Método sobrecarregado de <see cref="getStreamField(string)"/> :
    /// <para/>Pega o <see cref="MemoryStream"/> de um campo do tipo blob
    /// </summary>
    /// 
    /// <param name="pIndex">Índice do campo.</param>
    /// 
    /// <exception cref="EBufferError">Exceção de erro no tratamento do buffer.</exception>
    /// 
    /// <returns>Um <see cref="MemoryStream"/></returns>
    public Stream getStreamField(int pIndex)
    {
        var field = currentRecord[pIndex];
        if (!field.fieldType.isBlobType())
        {
            raiseError("Field {0} is not a stream field.", pIndex);
        }

        var stream = ((RPCBlobField)field).value;
        // The blob stream is moved to position 0 before it is returned, so readers always start at
        // the beginning. It is the field's own stream, not a copy.
        stream.Seek(0, SeekOrigin.Begin);
        return stream;
    }

    /// <summary>
    /// Método sobrecarregado de <see cref="getStreamField(int)"/> :
    /// <para/>Pega o <see cref="MemoryStream"/> de um campo do tipo blob
    /// </summary>
    ///
    /// <param name="pName">Nome do campo.</param>
    /// 
    /// <exception cref="EBufferError">Exceção de erro no tratamento do buffer.</exception>
    /// 
    /// <returns>Um <see cref="MemoryStream"/></returns>
    public Stream getStreamField(string pName)
    {
        return getStreamField(internalGetFieldIndexByName(pName, true));
    }


    /// <summary>
    /// Faz o assign de um campo (lidando por índice na currentRecord).
    /// <para/>Isso é usado quando há necessidade de inserir um registro em determinada buffer e transferir 
    /// outro campo da buffer de outro número, mantendo o tipo e mesmo tamanho do campo (útil em base de dados).
    /// </summary>
    /// <param name="pDestIndex">Índice destino.</param>
    /// <param name="pSrc">Campo origem.</param>
    /// <param name="pChangeType">Altera o tipo do campo destino, para que fique igual ao campo origem.</param>
    public void setFieldFromBuffer(int pDestIndex, RPCField pSrc, bool pChangeType = false)
    {
        var dest = currentRecord[pDestIndex];
        if (pChangeType)
        {
            // The destination takes the source type and size before the copy, so the value is not
            // converted.
            adjustFieldTypeAndSize(ref dest, pSrc.fieldType, pDestIndex, pSrc.getFieldSize());
        }

        setFieldFromField(dest, pSrc);
    }

    /// <summary>
    /// Faz o assign de um campo (por índice), onde o campo origem está em outra buffer.
    /// <para/>Isso é usado quando há necessidade de inserir um registro em determinada buffer e transferir 
    /// o campo de outra buffer no número pSrcIndex, mantendo o tipo e mesmo tamanho do campo (útil em base de dados).
    /// </summary>
    /// <param name="pDestIndex">Índice destino.</param>
    /// <param name="pSrcBuffer">Buffer origem.</param>
    /// <param name="pSrcIndex">Índice origem.</param>
    /// <param name="pChangeType">Altera o tipo do campo destino, para que fique igual ao campo origem.</param>
    public void setFieldFromBuffer(int pDestIndex, RPCBuffer pSrcBuffer, int pSrcIndex, bool pChangeType = false)
    {
        setFieldFromBuffer(pDestIndex, pSrcBuffer.currentRecord[pSrcIndex], pChangeType);
    }

    /// <summary>
    /// Método que faz o trabalho pesado das funções de <see cref="setFieldFromBuffer(int, RPCField, bool)"/>.
    /// </summary>
    /// <param name="pDest">Campo destino.</param>
    /// <param name="pSource">Campo origem.</param>
    private void setFieldFromField(RPCField pDest, RPCField pSource)
    {
        // The value is read through the accessor for the destination type, so the source field is
        // converted into that type. An unlisted type raises EBufferError.
        switch (pDest.fieldType)
        {
            case RPCFieldType.dtNotTyped:
            case RPCFieldType.dtString:
                pDest.asString = pSource.asString;
                break;
            case RPCFieldType.dtBlob:
            case RPCFieldType.dtByteArray:
            case RPCFieldType.dtObject:
                pDest.asByteArray = pSource.asByteArray;
                break;
            case RPCFieldType.dtInteger:
            case RPCFieldType.dtWord:
            case RPCFieldType.dtByte:
                pDest.asInteger = pSource.asInteger;
                break;
            case RPCFieldType.dtLargeint:
                pDest.asLong = pSource.asLong;
                break;
            case RPCFieldType.dtDateTime:
            case RPCFieldType.dtTime:
            case RPCFieldType.dtDate:
                pDest.asDateTime = pSource.asDateTime;
                break;
            case RPCFieldType.dtBoolean:
                pDest.asBoolean = pSource.asBoolean;
                break;
            case RPCFieldType.dtExtended:
            case RPCFieldType.dtCurrency:
                pDest.asFloat = pSource.asFloat;
                break;
            case RPCFieldType.dtVariant:
                pDest.asVariant = pSource.asVariant;
                break;
            default:
                raiseError("Unknown type {0}.", pDest.fieldType);
                break;
        }
    }

    /// <summary>
    /// Faz a escrita direta num campo blob.
    /// </summary>
    /// 
    /// <param name="pIndex">Índice do campo.</param>
    /// <param name="pStream">Stream que será enviado para o campo.</param>
    /// <param name="pRewrite">Apaga o que já existir no campo blob atual?</param>
    public void setStreamField(int pIndex, Stream pStream, bool pRewrite)
    {
        var field = currentRecord[pIndex];
        if (!field.fieldType.isBlobType())
        {
            raiseError("Field {0} cannot be written as a stream.", pIndex);
        }

        var stream = ((RPCBlobField)field).value;
        if (pRewrite)
        {
            // When rewriting, the blob is cut to the incoming length and positioned at 0. Without
            // rewrite, the copy starts at the blob's current position.
            stream.SetLength(pStream.Length);
            stream.Seek(0, SeekOrigin.Begin);
        }

        // Copying starts at the current position of pStream, which is not moved back to the start.
        pStream.CopyTo(stream);
    }

    #endregion

    #region Writing data

    /// <summary>
    /// Insere o registro no final do buffer atual.
    /// </summary>
    /// <returns>O registro que foi adicionado.</returns>
    public RPCRecord appendRecord()
    {
        var r = newRecordInstance();
        // The new record becomes the current one, and its index is its position in storage order.
        _recordPointer = _records.count;
        r.recordIndex = _recordPointer;
        _records.add(r);
        // A plain append adds the empty record to the sorts at once. appendTypedRecord creates the
        // fields first and then uses insertIndexed, so the record is placed by its key values.
        _sortList.appendEmptyRecord(r);
        return r;
    }

    /// <summary>
    /// Insere o registro no final do buffer atual, podendo clonar os fields do record, caso ele seja informado.
    /// </summary>
    /// <param name="pCloneRec">Registro usado para clonar os campos do novo registro inserido (para conhecer o tipo adequado).</param>
    /// <returns></returns>
    public RPCRecord appendTypedRecord(RPCRecord pCloneRec = null)
    {
        var r = newRecordInstance();
        _recordPointer = _records.count;
        r.recordIndex = _recordPointer;
        if (pCloneRec != null)
        {
            // Each source field gives a field of the same type with the same value. Without a
            // source, appendMissingFields fills in the fields.
            foreach (var f in pCloneRec)
            {
                setFieldFromField(r.addField(f.fieldType), f);
            }
        }
        else
        {
            r.appendMissingFields();
        }

        _records.add(r);
        _sortList.insertIndexed(r);
        return r;
    }


    /// <summary>
    /// Remove definitivamente um registro de acordo com o índice.
    /// </summary>
    /// 
    /// <param name="pIndex">Índice do registro.</param>
    public void removeRecord(int pIndex)
    {
        //efetiva a operação na memória
        var rec = getRecord(pIndex);
        // Removing the record from the sorts has to happen before it is disposed and taken out of
        // the list, because the sorts still refer to it.
        _sortList.deleteRecord(rec);

        // Each later record is stored at a position one lower than before, so its recordIndex is
        // decreased to match. For example, removing index 2 of 5 turns indexes 3 and 4 into 2 and
        // 3.
        for (var i = pIndex + 1; i < recordCount; i++)
        {
            //Atualiza o índice dos registros seguintes:
            _records[i].recordIndex--;
        }

        rec.Dispose();
        _records.removeAt(pIndex);
    }

    /// <summary>
    /// Apaga o registro atual.
    /// </summary>
    public void deleteRecord()
    {
        if (hasData)
        {
            // After the removal, prior moves back one place. When the first record was deleted,
            // the pointer stays at 0 and bof becomes true.
            removeRecord(_recordPointer);
            prior();
        }
    }

    /// <summary>
    /// Método para auxílio da escrita dos campos em um registro.
    /// </summary>
    /// <param name="pType">Tipo do campo a ser inserido.</param>
    /// <returns>O campo inserido.</returns>
    public RPCField appendField(RPCFieldType pType)
    {
        return currentRecord.addField(pType);
    }

    /// <summary>
    /// Insere um campo blob para escrever um stream.
    /// <para/>O stream só pode ser usado até que outro campo (ou registro) seja inserido.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <returns>Um MemoryStream.</returns>
    public Stream appendBlobField(bool pNewRec)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        // The returned stream belongs to the new blob field and is written directly.
        return ((RPCBlobField)appendField(RPCFieldType.dtBlob)).value;
    }

    /// <summary>
    /// Escreve campos por tipo, automaticamente ou por informação de tipo (caso seja passado em pTypes).
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValues">Lista de valores.</param>
    /// <param name="pTypes">Lista de tipos dos campos.</param>
    /// <param name="pOneRowPerField">Cria um registro (linha) para cada campo (ignora o <paramref name="pNewRec"/>).</param>
    public void writeTypedFields(bool pNewRec, object[] pValues, RPCFieldType[] pTypes = null, bool pOneRowPerField = false)
    {
        for (var i = 0; i < pValues.Length; i++)
        {
            // hasData is checked on every pass. Once the first record exists, a new record is only
            // added when pNewRec is set, at i equal to 0, or on every value when pOneRowPerField
            // is set. Without pNewRec, the values are appended to the current record.
            if (pNewRec || !hasData)
            {
                if (i == 0 | pOneRowPerField)
                {
                    appendRecord();
                }
            }

            var type = RPCFieldType.dtNotTyped;
            var c = pTypes?.Length ?? 0;
            if (c > 0 && i < c)
            {
                type = pTypes[i];
            }

            var value = pValues[i];
            RPCField field = null;
            // An explicit type from pTypes creates the field first, and the value is then written
            // through the setter that matches the value's own runtime type. Types beyond the
            // length of pTypes are treated as dtNotTyped.
            if (type != RPCFieldType.dtNotTyped)
            {
                field = appendField(type);
            }

            // The order of these checks decides the field type. uint, ushort and byte are tested
            // before objIsInt, which accepts them too, so they get the cardinal, word and byte
            // setters. Any type not matched here, null included, becomes a variant field.
            if (value is string)
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtString);
                }

                field.asString = value.ToString();
            }
            else if (value is byte[])
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtBlob);
                }

                field.asByteArray = (byte[])value;
            }
            else if (value is uint)
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtInteger);
                }

                field.asCardinal = (uint)value;
            }
            else if (value is ushort)
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtWord);
                }

                field.asWord = (ushort)value;
            }
            else if (value is byte)
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtByte);
                }

                field.asByte = (byte)value;
            }
            else if (objIsInt(value, out var intValue))
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtInteger);
                }

                field.asInteger = intValue;
            }
            else if (objIsLong(value, out var longValue))
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtLargeint);
                }

                field.asLong = longValue;
            }
            else if (value is bool)
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtBoolean);
                }

                field.asBoolean = (bool)value;
            }
            else if (value is DateTime)
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtDateTime);
                }

                field.asDateTime = (DateTime)value;
            }
            else if (objIsFloat(value, out var doubleValue))
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtExtended);
                }

                field.asFloat = doubleValue;
            }
            else
            {
                if (field == null)
                {
                    field = appendField(RPCFieldType.dtVariant);
                }

                field.asVariant = value;
            }
        }
    }

    /// <summary>
    /// Insere um campo string.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeStringField(bool pNewRec, string pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtString).asString = pValue;
    }

    /// <summary>
    /// Insere um campo inteiro.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeIntField(bool pNewRec, int pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtInteger).asInteger = pValue;
    }

    /// <summary>
    /// Insere um campo inteiro grande.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeInt64Field(bool pNewRec, long pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtLargeint).asLong = pValue;
    }

    /// <summary>
    /// Insere um campo cardinal (inteiro sem sinal).
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeCardinalField(bool pNewRec, uint pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtInteger).asCardinal = pValue;
    }

    /// <summary>
    /// Insere um campo inteiro sem sinal pequeno).
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeWordField(bool pNewRec, ushort pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtWord).asWord = pValue;
    }

    /// <summary>
    /// Insere um campo de byte.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeByteField(bool pNewRec, byte pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtByte).asByte = pValue;
    }

    /// <summary>
    /// Insere um campo de número real.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeFloatField(bool pNewRec, double pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtExtended).asFloat = pValue;
    }

    /// <summary>
    /// Insere um campo de DateTime.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeDateField(bool pNewRec, DateTime pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtDate).asDate = pValue;
    }

    /// <summary>
    /// Insere um campo de Date e Time separados.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeTimeField(bool pNewRec, DateTime pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtTime).asTime = pValue;
    }

    /// <summary>
    /// Insere um campo de DateTime em moldes ISO 8601.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeDateTimeField(bool pNewRec, DateTime pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtDateTime).asDateTime = pValue;
    }

    /// <summary>
    /// Insere um campo de booleano.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeBoolField(bool pNewRec, bool pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtBoolean).asBoolean = pValue;
    }

    /// <summary>
    /// Insere um campo de array de bytes.
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeByteArrayField(bool pNewRec, byte[] pValue)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        appendField(RPCFieldType.dtBlob).asByteArray = pValue;
    }

    /// <summary>
    /// Escreve campos por tipo, automaticamente ou por informação de tipo (caso seja passado em pValue).
    /// </summary>
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pValue">Valor do campo.</param>
    public void writeVariantField(bool pNewRec, object pValue)
    {
        // The type is chosen from the value's runtime type, as in writeTypedFields.
        writeTypedFields(pNewRec, new[]{pValue});
    }

    /// <summary>
    /// Insere campo de acordo com o campo retirado de outro buffer.
    /// </summary>
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pSource">Outro buffer que contém o registro/campo.</param>
    /// <param name="pIndex">Índice do campo.</param>
    public void writeFieldFromBuffer(bool pNewRec, RPCBuffer pSource, int pIndex)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        // The new field takes the source's type, so the value is copied without conversion.
        var field = appendField(pSource.fieldType[pIndex]);
        var srcField = pSource.currentRecord[pIndex];
        setFieldFromField(field, srcField);
    }

    /// <summary>
    /// Preenche o buffer com informações de um outro registro de um outro buffer (podendo inserir um novo registro)
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pSource">RPCRecord do outro buffer</param>
    /// <param name="pFieldName">Nome do campo a ser copiado.</param>
    public void writeFieldFromRecord(bool pNewRec, RPCRecord pSource, string pFieldName)
    {
        if (pNewRec || !hasData)
        {
            appendRecord();
        }

        var srcField = pSource[pFieldName];
        var field = appendField(srcField.fieldType);
        setFieldFromField(field, srcField);
    }

    /// <summary>
    /// Insere um campo blob passando um stream como parâmetro (o stream já é passado como completo).
    /// </summary>
    /// 
    /// <param name="pNewRec">Cria um novo registro?</param>
    /// <param name="pStream">Stream de entrada (o campo blob será criado atrás dele)</param>
    /// <param name="pFromStart">Retorna o ponteiro do <see cref="Stream"/> pro início?</param>
    /// <param name="pSize">Tamanho a ser copiado (-1 para copiar todo o streman informado).</param>
    public void writeStreamField(bool pNewRec, Stream pStream, bool pFromStart = false, long pSize = -1)
    {
        var stream = appendBlobField(pNewRec);
        if (pStream == null)
        {
            return;
        }

        if (pFromStart)
        {
            pStream.Seek(0, SeekOrigin.Begin);
        }

        // With pSize negative, everything from the current position is copied. For example, pSize
        // 100000 is read in chunks of 65536 and then 34464 bytes, and the loop stops early if the
        // stream ends first.
        var l = pSize < 0 ? pStream.Length - pStream.Position : pSize;

        var bufferSize = 64 * 1024;
        var buff = new byte[bufferSize];

        int c;
        while (l > 0 && (c = pStream.Read(buff, 0, (int)Math.Min(buff.Length, l))) > 0)
        {
            stream.Write(buff, 0, c);
            l -= c;
        }
    }

    #endregion

    #region Searching by keys

    /// <summary>
    /// Tenta encontrar uma chave pelo nome do <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// 
    /// <param name="pSortName">Nome da opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada (em caso de strings, deve ser array de string).</param>
    public bool findKey(string pSortName, object[] pKeys)
    {
        var sort = _sortList[pSortName];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;
        if (sort.findKey(pKeys, out var p))
        {
            sort.currentItemIndex = p;
            seek(sort.currentRecordPointer);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tenta encontrar uma chave pelo nome do <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortIndex">Opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada (em caso de strings, deve ser array de string).</param>
    public bool findKey(int pSortIndex, object[] pKeys)
    {
        var sort = _sortList[pSortIndex];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;
        if (sort.findKey(pKeys, out var p))
        {
            sort.currentItemIndex = p;
            seek(sort.currentRecordPointer);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tenta encontrar uma chave que mais se aproxime pelo nome do <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortName">Nome da opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada (em caso de strings, deve ser array de string).</param>
    public bool findNearestKey(string pSortName, object[] pKeys)
    {
        var sort = _sortList[pSortName];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;

        // Unlike findKey, the position reported by the search is applied even on a miss, which
        // leaves the pointer on the nearest entry. The return value tells whether the match was
        // exact.
        var r = sort.findKey(pKeys, out var p);
        sort.currentItemIndex = p;
        seek(sort.currentRecordPointer);
        return r;
    }

    /// <summary>
    /// Tenta encontrar uma chave pelo índice do <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortIndex">Opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada (em caso de strings, deve ser array de string).</param>
    public bool findNearestKey(int pSortIndex, object[] pKeys)
    {
        var sort = _sortList[pSortIndex];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;

        var r = sort.findKey(pKeys, out var p);
        sort.currentItemIndex = p;
        seek(sort.currentRecordPointer);
        return r;
    }

    /// <summary>
    /// Tenta encontrar uma chave de número inteiro de acordo com o <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortName">Nome da opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada em forma de inteiros.</param>
    public bool intFindKey(string pSortName, params int[] pKeys)
    {
        var sort = _sortList[pSortName];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;
        if (sort.findKey(pKeys, out var p))
        {
            sort.currentItemIndex = p;
            seek(sort.currentRecordPointer);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tenta encontrar uma chave de número inteiro de acordo com o <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortIndex">Opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada em forma de inteiros.</param>
    public bool intFindKey(int pSortIndex, int[] pKeys)
    {
        var sort = _sortList[pSortIndex];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;
        if (sort.findKey(pKeys, out var p))
        {
            sort.currentItemIndex = p;
            seek(sort.currentRecordPointer);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tenta encontrar uma chave de número inteiro que mais se aproxime de acordo com o <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortName">Nome da opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada em forma de inteiros.</param>
    public bool intFindNearestKey(string pSortName, int[] pKeys)
    {
        var sort = _sortList[pSortName];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;
        var r = sort.findKey(pKeys, out var p);
        sort.currentItemIndex = p;
        seek(sort.currentRecordPointer);
        return r;
    }

    /// <summary>
    /// Tenta encontrar uma chave de número inteiro que mais se aproxime de acordo com o <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortIndex">Opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada em forma de inteiros.</param>
    public bool intFindNearestKey(int pSortIndex, int[] pKeys)
    {
        var sort = _sortList[pSortIndex];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;
        var r = sort.findKey(pKeys, out var p);
        sort.currentItemIndex = p;
        seek(sort.currentRecordPointer);
        return r;
    }

    /// <summary>
    /// Tenta encontrar uma chave string pelo nome do <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortName">Nome da opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada em strings.</param>
    public bool strFindKey(string pSortName, string[] pKeys)
    {
        var sort = _sortList[pSortName];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;
        if (sort.findKey(pKeys, out var p))
        {
            sort.currentItemIndex = p;
            seek(sort.currentRecordPointer);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tenta encontrar uma chave string pelo índice do <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortIndex">Opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada em strings.</param>
    public bool strFindKey(int pSortIndex, string[] pKeys)
    {
        var sort = _sortList[pSortIndex];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;
        if (sort.findKey(pKeys, out var p))
        {
            sort.currentItemIndex = p;
            seek(sort.currentRecordPointer);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tenta encontrar uma chave string que mais se aproxime pelo nome do <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortName">Nome da opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada em strings.</param>
    public bool strFindNearestKey(string pSortName, string[] pKeys)
    {
        var sort = _sortList[pSortName];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;
        var r = sort.findKey(pKeys, out var p);
        sort.currentItemIndex = p;
        seek(sort.currentRecordPointer);
        return r;
    }

    /// <summary>
    /// Tenta encontrar uma chave string que mais se aproxime pelo índice do <see cref="sort"/> criado (<see cref="sort"/>).
    /// </summary>
    /// <param name="pSortIndex">Opção de sort.</param>
    /// <param name="pKeys">Lista de chaves a ser comparada em strings.</param>
    public bool strFindNearestKey(int pSortIndex, string[] pKeys)
    {
        var sort = _sortList[pSortIndex];
        if (sort == null)
        {
            return false;
        }

        currentSort = sort;
        var r = sort.findKey(pKeys, out var p);
        sort.currentItemIndex = p;
        seek(sort.currentRecordPointer);
        return r;
    }

    #endregion

    #region Assigning buffer

    /// <summary>
    /// Copia exclusivamente os nomes dos campos e seus tipos:
    /// </summary>
    /// 
    /// <param name="pFrom">Buffer origem.</param>
    public void copyFieldNames(RPCBuffer pFrom)
    {
        if (pFrom.fieldNames != null)
        {
            // The existing names and macros are dropped only when the source has names. A source
            // without names leaves this buffer's names unchanged.
            freeFieldNames();
            foreach (var fn in pFrom.fieldNames)
            {
                var i = fn.Value.index;
                var n = fn.Key;
                var t = fn.Value.fieldType;
                var e = fn.Value.extraInfo;
                setFieldNameAndType(i, n, t, e);
            }
            // Macros are copied after the names so their indexes refer to the copied layout.
            foreach (var fnm in pFrom._fieldNameMacro)
            {
                addFieldMacro(fnm.Key, fnm.Value);
            }
        }
    }

    /// <summary>
    /// Faz a cópia de um buffer mantendo o registro atual.
    /// </summary>
    /// <param name="pFrom">Buffer que será feita a cópia.</param>
    /// <param name="pRewrite">Limpa o conteúdo atual antes de fazer a cópia?</param>
    public void copyFromBuffer(RPCBuffer pFrom, bool pRewrite = true)
    {
        if (pFrom != null && this != pFrom)
        {
            if (pRewrite)
            {
                // The content is replaced only when pRewrite is true. With false, the source
                // records are appended after the existing ones.
                rewrite();
                copyFieldNames(pFrom);
            }

            if (pFrom.hasData)
            {
                // The source position is saved before walking the records and restored afterwards
                // through jumpTo, which also drops the source's current sort.
                var r = pFrom.recNo; //Guarda o registro inicial.
                pFrom.first();
                // The source is walked through its current sort if it has one, so the records are
                // copied in that order.
                while (!pFrom.eof)
                {
                    for (var i = 0; i < pFrom.fieldCount; i++)
                    {
                        // Field 0 starts a new record in this buffer, and the fields after it are
                        // appended to that record, keeping each field's type.
                        writeFieldFromBuffer(i == 0, pFrom, i);
                    }

                    pFrom.next();
                }

                first();

                //Restaura o registro inicial da pFrom:
                pFrom.jumpTo(r);
            }
        }
    }

    /// <summary>
    /// Exibe um "memo" de todos o registros e seus campos:
    /// </summary>
    public override string ToString()
    {
        if (!hasData)
        {
            return "";
        }

        var sb = new StringBuilder(1024);
        // Records are listed in the current sort order when there is one, and "(EOF)" marks the
        // end.
        foreach (var rec in this)
        {
            sb.Append(rec.ToString());
            sb.AppendLine();
        }

        sb.Append("(EOF)");

        return sb.ToString();
    }

    #endregion

    #region Conversions

    /// <summary>
    /// Cria o cultureInfo da formatação do RPC.
    /// </summary>
    private static CultureInfo generateRpcFormat()
    {
        // The en-US base is copied and then changed, so RPC text never depends on the device
        // culture. The false argument turns off user overrides.
        CultureInfo RPCCulture = new CultureInfo("en-US", false);

        RPCCulture.NumberFormat.CurrencyDecimalSeparator = ".";
        RPCCulture.NumberFormat.NumberDecimalSeparator = ".";
        RPCCulture.NumberFormat.PercentDecimalSeparator = ".";
        RPCCulture.NumberFormat.PerMilleSymbol = "";
        // With CurrencyDecimalDigits set to 4 and the symbol cleared, currency formatting with "C"
        // gives text such as 12.3400 with no symbol.
        RPCCulture.NumberFormat.CurrencyDecimalDigits = 4;
        RPCCulture.NumberFormat.CurrencySymbol = "";

        // In custom patterns, "/" is replaced by DateSeparator. So "d" gives yyyy-MM-dd, "T" gives
        // HH:mm:ss and "G" gives both parts separated by a space.
        RPCCulture.DateTimeFormat.DateSeparator = "-";
        RPCCulture.DateTimeFormat.TimeSeparator = ":";
        RPCCulture.DateTimeFormat.ShortDatePattern = "yyyy/MM/dd";
        RPCCulture.DateTimeFormat.ShortTimePattern = "HH:mm:ss";
        RPCCulture.DateTimeFormat.LongTimePattern = "HH:mm:ss";
        return RPCCulture;
    }

    /// <summary>
    /// Converte uma string no formato XML para Date (representado em hora local).
    /// </summary>
    /// 
    /// <param name="pValue">String a ser convertida.</param>
    /// 
    /// <returns>Objeto <see cref="DateTime"/> correspondente.</returns>
    public static DateTime xmlStrToDate(string pValue)
    {
        // The parsed value is returned in local time.
        return XmlConvert.ToDateTime(pValue, XmlDateTimeSerializationMode.Local);
    }

    /// <summary>
    /// Converte valor Date para XMLStr.
    /// </summary>
    /// 
    /// <param name="pValue">Objeto <see cref="DateTime"/> a ser convertido.</param>
    /// 
    /// <returns>String correspondente.</returns>
    public static string dateToXmlStr(DateTime pValue)
    {
        // The DateTime kind is left as it is, so no time zone conversion is applied.
        return XmlConvert.ToString(pValue, XmlDateTimeSerializationMode.Unspecified);
    }

    /// <summary>
    /// Converte valor DateTime (data e hora) para string no formato da RPCDB.
    /// </summary>
    /// 
    /// <param name="pValue">Objeto <see cref="DateTime"/> a ser convertido.</param>
    /// 
    /// <returns>String correspondente.</returns>
    public static string dateTimeToRPCFormat(DateTime pValue)
    {
        // Values rejected by isNotNull are written as an empty string instead of a date.
        if (!pValue.isNotNull())
        {
            return "";
        }

        return pValue.ToString("G", RPC_FORMAT);
    }

    /// <summary>
    /// Converte valor Date (apenas data) para string no formato da RPCDB.
    /// </summary>
    /// 
    /// <param name="pValue">Objeto <see cref="DateTime"/> a ser convertido.</param>
    /// 
    /// <returns>String correspondente.</returns>
    public static string dateToRPCFormat(DateTime pValue)
    {
        if (!pValue.isNotNull())
        {
            return "";
        }

        return pValue.ToString("d", RPC_FORMAT);
    }

    /// <summary>
    /// Converte valor Time (apenas hora) para string no formato da RPCDB.
    /// </summary>
    /// 
    /// <param name="pValue">Objeto <see cref="DateTime"/> a ser convertido.</param>
    /// 
    /// <returns>String correspondente.</returns>
    public static string timeToRPCFormat(DateTime pValue)
    {
        if (!pValue.isNotNull())
        {
            return "";
        }

        return pValue.ToString("T", RPC_FORMAT);
    }

    /// <summary>
    /// Converte valor de um campo "String" de acordo com o esquema da RPCDB para .net <see cref="DateTime"/>.
    /// </summary>
    /// 
    /// <param name="pValue">String a ser convertida.</param>
    /// 
    /// <returns>Objeto <see cref="DateTime"/> correspondente.</returns>
    public static DateTime rpcStrToDateTime(string pValue)
    {
        //Testa se é uma string vazia
        if (string.IsNullOrWhiteSpace(pValue))
        {
            // Blank or null text gives default(DateTime) and never throws.
            return default;
        }

        string excMsg = null;
        var s = pValue.Trim();

        //1. Se a string for string de dígitos, e tiver 8 caracteres, é uma data, e tiver 14 caracteres é datetime:
        try
        {
            // The digit check runs on the trimmed text. An 8-digit string is read as a date and a
            // 14-digit string as a date plus time. Any other length of digits falls through to the
            // culture parsers below.
            if (strHasOnlyDigits(s) && (s.Length == 8 || s.Length == 14))
            {
                // If the digits do not form a valid date, for example month 13, the exception is
                // caught below and its message is kept. The remaining parsers are still tried.
                return digitsToDatetime(pValue);
            }
        }
        catch (Exception e)
        {
            excMsg = e.Message;
        }

        //2. Se puder ser tratada pelo CultureInfo do RPC então tente passar para DateTime:
        var parseFormatStyle = DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite |
                               DateTimeStyles.AllowTrailingWhite
                               | DateTimeStyles.AssumeLocal | DateTimeStyles.NoCurrentDateDefault;

        // Parsers are tried in a fixed order: the RPC culture, then the current culture, then
        // pt-BR, then an OLE Automation number, then XML. The first one that succeeds wins, so
        // text such as "01/02/2020" is read the RPC way whenever that parse succeeds.
        if (DateTime.TryParse(pValue, RPC_FORMAT, parseFormatStyle, out var result))
        {
            return result;
        }

        //3. Se o conversor de tipo padrão do sistema tiver um formato que converta, faça:
        if (DateTime.TryParse(pValue, out result))
        {
            return result;
        }
        
        //4. Se o conversor de tipo Brasil tiver um formato que converta, faça:
        if (DateTime.TryParse(pValue, BRAZIL_FORMAT, parseFormatStyle, out result))
        {
            return result;
        }

        //5. Tenta converter para double e depois verifica se é uma data (caso o conversor do sistema não funcione):
        try
        {
            // A plain number is read as an OLE Automation date, where the whole part counts days.
            // For example, 1.5 is noon on the day after the OLE base date.
            return DateTime.FromOADate(rpcStrToFloat(pValue));
        }
        catch (Exception e)
        {
            if (excMsg == null)
            {
                excMsg = e.Message;
            }
        }

        //6. Se todas as formas falharem, tenta o formato xml:
        try
        {
            return xmlStrToDate(pValue);
        }
        catch (Exception e)
        {
            if (excMsg == null)
            {
                excMsg = e.Message;
            }
        }

        //7. Se falhar, lança a exceção de conversão.

        if (excMsg != null)
        {
            // The message of the first failure is the one reported, because later failures only
            // set excMsg while it is still null.
            throw new InvalidCastException(excMsg);
        }
        else
        {
            throw new InvalidCastException($"Error converting \"{pValue}\" to a date/time.");
        }
    }

    /// <summary>
    /// Versão segura de <see cref="rpcStrToDateTime(string)"/>.
    /// <para/>Em caso de erro, não levanta exceção e retorna o valor padrão informado.
    /// </summary>
    /// 
    /// <param name="pValue">String a ser convertida (pode ser vazia).</param>
    /// 
    /// <param name="pDefault">Valor padrão para retornar caso dê algum erro.</param>
    /// 
    /// <returns>Objeto <see cref="DateTime"/> correspondente.</returns>
    public static DateTime tryRPCStrToDateTime(string pValue, DateTime pDefault)
    {
        //Testa se é uma string vazia
        if (string.IsNullOrWhiteSpace(pValue))
        {
            return pDefault;
        }

        try
        {
            // The value is trimmed before conversion. Any failure, including an invalid digit
            // date, returns pDefault instead of throwing.
            return rpcStrToDateTime(pValue.Trim());
        }
        catch
        {
            return pDefault;
        }
    }

    /// <summary>
    /// Verifica se a string dada é string de dígitos.
    /// </summary>
    /// <param name="pValue">String.</param>
    /// <returns>true/false</returns>
    private static bool strHasOnlyDigits(string pValue)
    {
        // A blank string is not a digit string, so an empty value never reaches the digit date
        // parser.
        if (string.IsNullOrWhiteSpace(pValue))
        {
            return false;
        }
        var intValue = pValue;
        for (int i = 0; i <  intValue.Length; i++)
        {
            if (!Char.IsDigit(intValue[i]))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Fará a conversão da string de dígitos em um DateTime.
    /// </summary>
    /// <param name="pValue">String de dígitos.</param>
    /// <returns>A data em <see cref="DateTime"/>.</returns>
    private static DateTime digitsToDatetime(string pValue)
    {
        // The layout is fixed: characters 0 to 3 are the year, 4 to 5 the month, 6 to 7 the day,
        // and with 14 digits also 8 to 9 the hour, 10 to 11 the minutes and 12 to 13 the seconds.
        // Out-of-range parts make the DateTime constructor throw.
        var ano = ushort.Parse(pValue.Substring(0, 4));
        var mes = ushort.Parse(pValue.Substring(4, 2));
        var dia = ushort.Parse(pValue.Substring(6, 2));
        ushort h = 0, m = 0, s = 0;
        if (pValue.Length == 14)
        {
            h = ushort.Parse(pValue.Substring(8, 2));
            m = ushort.Parse(pValue.Substring(10, 2));
            s = ushort.Parse(pValue.Substring(12, 2));
        }

        return new DateTime(ano, mes, dia, h, m, s, 0);
    }

    /// <summary>
    /// Converte um valor Float para string no formato da RPCDB.
    /// </summary>
    /// 
    /// <param name="pValue">Valor Float.</param>
    /// 
    /// <returns>String correspondente.</returns>
    public static string floatToRPCFormat(double pValue)
    {
        // The plus sign of exponent notation is dropped, so 1E+20 is written as 1E20.
        return pValue.ToString(RPC_FORMAT).Replace("+", "");
    }

    /// <summary>
    /// Converte um valor do tipo string de acordo com o padrão da RPCDB para número do tipo ponto flutuante .NET <see cref="double"/>.
    /// </summary>
    /// 
    /// <param name="pValue">Valor Float (string).</param>
    /// 
    /// <returns>O número correspondente (0 para string vazia).</returns>
    public static double rpcStrToFloat(string pValue)
    {
        if (string.IsNullOrWhiteSpace(pValue))
        {
            return 0;
        }

        //Primeiro tenta converter com o modo padrão da RPC:
        if (double.TryParse(pValue, NumberStyles.Any, RPC_FORMAT, out var result))
        {
            return result;
        }

        //Caso o formato aceito pela RPC falhar, tenta o formato da cultura atual:
        if (double.TryParse(pValue, out result))
        {
            return result;
        }

        //Caso o formato aceito pela RPC e o da cultura atual falharem, tenta o formato Brasil:
        if (double.TryParse(pValue, NumberStyles.Any, BRAZIL_FORMAT, out result))
        {
            return result;
        }

        //Se todas as formas falharem, lança a exceção de conversão.
        throw new InvalidCastException($"Error converting \"{pValue}\" to a float number.");
    }

    /// <summary>
    /// Versão segura de <see cref="rpcStrToFloat"/>.
    /// <para/>Em caso de erro, não levanta exceção e retorna o valor padrão informado.
    /// </summary>
    /// 
    /// <param name="pValue">Valor Float (string).</param>
    /// <param name="pDefault">Valor padrão caso a conversão não funcione.</param>
    /// 
    /// <returns>O número correspondente ou o valor padrão (se não for indicado, o padrão é 0).</returns>
    public static double tryRPCStrToFloat(string pValue, double pDefault = 0)
    {
        if (string.IsNullOrWhiteSpace(pValue))
        {
            return pDefault;
        }

        try
        {
            return rpcStrToFloat(pValue.Trim());
        }
        catch
        {
            return pDefault;
        }
    }

    /// <summary>
    /// Converte um valor do tipo string de acordo com o padrão da RPCDB para número do tipo inteiro .NET <see cref="Int32"/>.
    /// </summary>
    /// 
    /// <param name="pValue">Valor string.</param>
    /// 
    /// <returns>Inteiro.</returns>
    public static int rpcStrToInt(string pValue)
    {
        // The text "false", compared without regard to case, counts as 0. Any other non-numeric
        // text, "true" included, makes int.Parse throw.
        if (string.IsNullOrWhiteSpace(pValue) || pValue.Equals("false", StringComparison.InvariantCultureIgnoreCase))
        {
            return 0;
        }

        return int.Parse(pValue);
    }

    /// <summary>
    /// Versão segura de <see cref="rpcStrToInt"/>.
    /// <para/>Em caso de erro, não levanta exceção e retorna o valor padrão informado (por padrão, 0).
    /// </summary>
    /// 
    /// <param name="pValue">Valor string.</param>
    /// <param name="pDefault">Valor padrão caso a conversão não funcione.</param>
    /// 
    /// <returns>Inteiro.</returns>
    public static int tryRPCStrToInt(string pValue, int pDefault = 0)
    {
        if (string.IsNullOrWhiteSpace(pValue) || pValue.Equals("false", StringComparison.InvariantCultureIgnoreCase))
        {
            return pDefault;
        }

        // Overflow, for example "3000000000", also returns pDefault because TryParse fails on it.
        if (!int.TryParse(pValue, out var r))
        {
            return pDefault;
        }

        return r;
    }

    /// <summary>
    /// Converte um valor do tipo string de acordo com o padrão da RPCDB para número do tipo inteiro .NET <see cref="Int64"/>.
    /// </summary>
    /// 
    /// <param name="pValue">Valor string.</param>
    /// 
    /// <returns>Inteiro grande.</returns>
    public static long rpcStrToInt64(string pValue)
    {
        if (string.IsNullOrWhiteSpace(pValue) || pValue.Equals("false", StringComparison.InvariantCultureIgnoreCase))
        {
            return 0;
        }

        return long.Parse(pValue);
    }

    /// <summary>
    /// Versão segura de <see cref="rpcStrToInt64"/>.
    /// <para/>Em caso de erro, não levanta exceção e retorna o valor padrão informado (por padrão, 0).
    /// </summary>
    /// 
    /// <param name="pValue">Valor string.</param>
    /// <param name="pDefault">Valor padrão caso a conversão não funcione.</param>
    /// 
    /// <returns>Inteiro grande.</returns>
    public static long tryRPCStrToInt64(string pValue, long pDefault = 0)
    {
        if (string.IsNullOrWhiteSpace(pValue) || pValue.Equals("false", StringComparison.InvariantCultureIgnoreCase))
        {
            return pDefault;
        }

        if (!long.TryParse(pValue, out var r))
        {
            return pDefault;
        }

        return r;
    }


    /// <summary>
    /// Converte um valor do tipo string de acordo com o padrão da RPCDB para o tipo booleano .NET <see cref="Boolean"/>.
    /// </summary>
    /// 
    /// <param name="pValue">Valor string.</param>
    /// 
    /// <returns>Um valor booleano.</returns>
    public static bool strToBool(string pValue)
    {
        var r = false;
        if (!string.IsNullOrWhiteSpace(pValue))
        {
            var v = pValue.Trim();
            // Whole numbers are checked first, so "2" and "-1" are true and only "0" is false. The
            // listed words are false in any letter case. Text that parses as a double in the
            // current culture is false only when it is zero. Any other non-blank text, for example
            // "yes", is true, and blank or null text is false.
            if (int.TryParse(v, out var intValue))
            {
                r = intValue != 0;
            }
            else if (v.Equals("f", StringComparison.InvariantCultureIgnoreCase)) r = false;
            else if (v.Equals("false", StringComparison.InvariantCultureIgnoreCase)) r = false;
            else if (v.Equals("n", StringComparison.InvariantCultureIgnoreCase)) r = false;
            else if (v.Equals("no", StringComparison.InvariantCultureIgnoreCase)) r = false;
            else if (v.Equals("não", StringComparison.InvariantCultureIgnoreCase)) r = false;
            else if (double.TryParse(v, out var doubleValue))
            {
                r = doubleValue != 0;
            }
            else r = true;
        }

        return r;
    }

    /// <summary>
    /// Converte um valor do tipo string para um array de bytes no estilo (preâmbulo + UTF-8) para converter para uma buffer do <see cref="RPCBuffer"/>.
    /// </summary>
    /// 
    /// <param name="pValue">Valor da string.</param>
    /// 
    /// <returns>Array de bytes.</returns>
    public static byte[] rpcStrToRPCByteArray(string pValue)
    {
        if (string.IsNullOrEmpty(pValue))
        {
            // An empty or null string gives an empty array with no preamble, and
            // getUnknownStringFromBytes turns that back into "".
            return new byte[] { };
        }

        // The UTF-8 preamble of the platform encoder is placed before the text bytes.
        // getUnknownStringFromBytes recognises it and removes it again, so a round trip returns
        // the same string.
        var preamb = Encoding.UTF8.GetPreamble();
        var buffer = Encoding.UTF8.GetBytes(pValue);
        var finalBuff = new byte[preamb.Length + buffer.Length];
        preamb.CopyTo(finalBuff, 0);
        buffer.CopyTo(finalBuff, preamb.Length);
        return finalBuff;
    }

    #endregion

    #region Extra conversions and methods

    /// <summary>
    /// Pega os primeiros bytes de um array para comparar com outros arrays de bytes para saber a referência dele (UTF-8 ou UTF-16, etc).
    /// </summary>
    /// 
    /// <param name="pData">Array origem de onde os bytes serão retirados.</param>
    /// <param name="pPreamble">Array de bytes de uma referência.</param>
    /// 
    /// <returns>A primeira parte do array inteira correspondente ao array da referência.</returns>
    private static bool checkStrPreamble(byte[] pData, byte[] pPreamble)
    {
        // Data shorter than the preamble can never match, and the check stops before indexing past
        // its end.
        if (pPreamble.Length > pData.Length)
        {
            return false;
        }

        for (var i = 0; i < pPreamble.Length; i++)
        {
            if (pPreamble[i] != pData[i])
            {
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// Pega um array de bytes e verifica um possível preâmbulo para saber os do array de caracteres:
    /// <para/>UTF16-LE = 0xFF+0xFE ~> LE em UTF-16
    /// <para/>UTF8 = 0xEF + 0xBB + 0xBF
    /// </summary>
    /// 
    /// <param name="pBytes">O array a de bytes a ser usado para encontrar a string que contempla também a cadeia de bytes.</param>
    /// 
    /// <returns>A string correspondente (vazio caso o array de bytes dado esteja nulo/vazio).</returns>
    public static string getUnknownStringFromBytes(byte[] pBytes)
    {
        if (pBytes != null && pBytes.Length > 0)
        {
            //Verifica se tem UTF16 preamble:
            if (checkStrPreamble(pBytes, UTF_16_PREAMBLE))
            {
                return Encoding.Unicode.GetString(pBytes, UTF_16_PRE_LEN, pBytes.Length - UTF_16_PRE_LEN);
            }

            //Verifica se tem UTF-8 preamble:
            if (checkStrPreamble(pBytes, UTF_8_PREAMBLE))
            {
                return Encoding.UTF8.GetString(pBytes, UTF_8_PRE_LEN, pBytes.Length - UTF_8_PRE_LEN);
            }

            //Não têm, então considera a codificação padrão:
            return Encoding.Default.GetString(pBytes);
        }

        return "";
    }
        
        
    /// <summary>
    /// A partir de um valor numérico, retorna o seu respectivo tipo (elo entre TallaRio service on CydeRio e RPCBuffer).
    /// </summary>
    /// 
    /// <param name="pType">Valor do tipo </param>
    /// 
    /// <returns></returns>
    public static RPCFieldType tallarioToRpcFieldType(int pType)
    {
        // Several source codes share one RPC type, so converting to RPC and back may not return
        // the same number. For example, code 1 becomes dtInteger, which converts back to 3.
        switch (pType)
        {
            case 1:
            case 2:
            case 3:
                return RPCFieldType.dtInteger;
            case 4:
            case 5:
                return RPCFieldType.dtByte;
            case 6:
            case 7:
                return RPCFieldType.dtWord;
            case 8:
                return RPCFieldType.dtExtended;
            case 9:
            case 15:
            case 17:
            case 99:
                return RPCFieldType.dtString;
            case 10:
                return RPCFieldType.dtDate;
            case 11:
                return RPCFieldType.dtTime;
            case 16:
                return RPCFieldType.dtDateTime;
            case 12:
                return RPCFieldType.dtBoolean;
            case 13:
            case 14:
            case 18:
                return RPCFieldType.dtBlob;
            case 19:
                return RPCFieldType.dtCurrency;
            default:
                return RPCFieldType.dtNotTyped;
        }
    }

    /// <summary>
    /// A partir de um valor numérico, retorna o seu respectivo tipo (elo entre TallaRio service on CydeRio e RPCBuffer).
    /// </summary>
    /// 
    /// <param name="pType">Tipo RPC</param>
    /// 
    /// <returns></returns>
    public static int rpcToTallarioFieldType(RPCFieldType pType)
    {
        // Types that are not listed, such as dtLargeint and dtVariant, give 0.
        switch (pType)
        {
            case RPCFieldType.dtNotTyped:
            case RPCFieldType.dtString:
                return 9;
            case RPCFieldType.dtBlob:
            case RPCFieldType.dtByteArray:
            case RPCFieldType.dtObject:
                return 18;
            case RPCFieldType.dtInteger:
                return 3;
            case RPCFieldType.dtDateTime:
                return 16;
            case RPCFieldType.dtBoolean:
                return 12;
            case RPCFieldType.dtExtended:
                return 8;
            case RPCFieldType.dtCurrency:
                return 19;
            case RPCFieldType.dtWord:
                return 7;
            case RPCFieldType.dtByte:
                return 4;
            case RPCFieldType.dtTime:
                return 11;
            case RPCFieldType.dtDate:
                return 10;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Verifica se um tipo numérico de dado da tallaRio em 'tallario' se enquadra ou não como tipo binário (varBinaryToBlob seria relacionado).
    /// </summary>
    /// 
    /// <param name="pType">Tipo numérico de tallaRio.</param>
    /// 
    /// <returns>Retorna se é um tipo binário presente em 'TallaRio'.</returns>
    public static bool isTallarioBlob(int pType)
    {
        // This set is not the same as the set mapped to dtBlob: codes 15, 17 and 99 are counted
        // here but become dtString in tallarioToRpcFieldType.
        return pType == 13 || pType == 14
                           || pType == 15 ||
                           pType == 17
                           || pType == 18 ||
                           pType == 99;
    }

    /// <summary>
    /// Efetua a diferença de byte a byte de 2 array de byte.
    /// </summary>
    /// 
    /// <param name="pLeft">Array da esquerda.</param>
    /// <param name="pRight">Array da direita.</param>
    /// 
    /// <returns></returns>
    public static int compareByteArray(byte[] pLeft, byte[] pRight)
    {
        for (var i = 0; i < pLeft.Length && i < pRight.Length; i++)
        {
            var d = pLeft[i].CompareTo(pRight[i]);
            if (d != 0)
            {
                return d;
            }
        }

        // Equal prefixes are decided by length, so the shorter array sorts first: {1,2} against
        // {1,2,3} gives -1. Otherwise the first differing byte decides the result.
        if (pLeft.Length != pRight.Length)
        {
            //O array menor é considerado menor:
            if (pLeft.Length > pRight.Length)
            {
                return 1;
            }

            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Verifica se o valor genérico é número inteiro:
    /// </summary>
    /// 
    /// <param name="pObj">Valor que será colocado em 'int'.</param>
    /// <param name="pValue">Retorna o valor correspondente (int) em caso de sucesso.</param>
    /// 
    /// <returns>Informa se o valor é um número inteiro.</returns>
    public static bool objIsInt(object pObj, out int pValue)
    {
        if (pObj is sbyte o1) { pValue = o1; return true; }
        if (pObj is byte o2) { pValue = o2; return true; }
        if (pObj is short o3) { pValue = o3; return true; }
        if (pObj is ushort o4) { pValue = o4; return true; }
        if (pObj is int o5) { pValue = o5; return true; }
        // The conversion is unchecked, so a uint above int.MaxValue wraps around. For example,
        // 4294967295 becomes -1.
        if (pObj is uint o6) { pValue = (int)o6; return true; }

        pValue = 0;
        return false;
    }

    /// <summary>
    /// Verifica se o valor genérico é número real:
    /// </summary>
    /// 
    /// <param name="pObj">Valor que será colocado em 'double'.</param>
    /// <param name="pValue">Retorna o valor correspondente (double) em caso de sucesso.</param>
    /// 
    /// <returns>Informa se o valor é um número real.</returns>
    public static bool objIsFloat(object pObj, out double pValue)
    {
        if (pObj is float) { pValue = (float)pObj; return true; }
        if (pObj is double) { pValue = (double)pObj; return true; }
        if (pObj is decimal) { pValue = (double)(decimal)pObj; return true; }

        pValue = 0;
        return false;
    }

    /// <summary>
    /// Verifica se o valor genérico é número (real ou inteiro):
    /// </summary>
    /// 
    /// <param name="pObj">Valor que será colocado em 'double'.</param>
    /// <param name="pValue">Retorna o valor correspondente (double) em caso de sucesso.</param>
    /// 
    /// <returns>Informa se o valor é um número.</returns>
    public static bool objIsNumber(object pObj, out double pValue)
    {
        // Floating types are checked before integer types. Both give a double, so a long above
        // 2^53 can lose precision here.
        if (!objIsFloat(pObj, out var dbl))
        {
            if (!objIsLong(pObj, out var lng))
            {
                pValue = 0;
                return false;
            }

            pValue = lng;
        }
        else
        {
            pValue = dbl;
        }

        return true;
    }
    
    /// <summary>
    /// Verifica se o valor genérico é número inteiro grande:
    /// </summary>
    /// 
    /// <param name="pObj">Valor que será colocado em 'long'.</param>
    /// <param name="pValue">Retorna o valor correspondente (long) em caso de sucesso.</param>
    /// 
    /// <returns>Informa se o valor é um número inteiro.</returns>
    public static bool objIsLong(object pObj, out long pValue)
    {
        // All types accepted by objIsInt count as long too, so the int check has to come first for
        // sbyte to uint to be widened.
        if (objIsInt(pObj, out var intValue))
        {
            pValue = intValue;
        }
        else if (pObj is long o7)
        {
            pValue = o7;
        }
        else if (pObj is ulong p)
        {
            // The conversion is unchecked, so a ulong above long.MaxValue wraps around to a
            // negative value.
            pValue = (long)p;
        }
        else
        {
            pValue = 0;
            return false;
        }
        return true;
    }

    #endregion

    #region Marshalling to and from stream

    /// <summary>
    /// Salva o conteúdo do buffer em um stream:
    /// <para/>Formato: 0 (1) + <see cref="NEW_HEADER"/> (4) + "hasData" (1) + "RPCRecord.saveToStream".
    /// </summary>
    /// 
    /// <param name="pStream">Stream que receberá os dados (normalmente <see cref="MemoryStream"/>).</param>
    public void saveToStream(Stream pStream)
    {
        // The writer is created with leaveOpen set to true, so disposing it here flushes its
        // output but leaves the caller's stream open. The layout is one 0 byte, then the 4 bytes
        // of NEW_HEADER, then one hasData flag byte, then each record in storage order. That makes
        // 6 fixed bytes before the first record, and loadFromStream reads them back in exactly
        // this order.
        using (var bw = new BinaryWriter(pStream, Encoding.Default, true))
        {
            //Marca de versão em byte:
            //Todos nas versões mais novas detectam esse boolean, ou seja, cabeçalho indicando que está na versão mais atual
            bw.Write((byte)0);

            //Escreve um cabeçalho referente a nova versão:
            bw.Write(NEW_HEADER);

            bw.Write((byte)(hasData ? 1 : 0));


            if (hasData)
            {
                //Grava os do registro 1 ao último:
                foreach (var r in _records)
                {
                    // Records are written in the order they are stored, not in the order of the
                    // current sort, so a sort has no effect on the saved bytes.
                    r.saveToStream(bw);
                }
            }
        }
    }


    /// <summary>
    /// Carrega o buffer com dados de um stream:
    /// </summary>
    /// <param name="pStream">Stream que tem a informação do buffer no formato indicado em <see cref="saveToStream(Stream)"/>.</param>
    /// <param name="pMaxStreamSize">O tamanho máximo que pode ser lido do stream (caso seja -1, lê até o fim).</param>
    /// 
    /// <exception cref="EBufferError">Exceção de erro no tratamento do buffer.</exception>
    public void loadFromStream(Stream pStream, long pMaxStreamSize = -1)
    {
        // A buffer that already holds data is emptied and its field names are freed before
        // loading. Without this, the loaded records would be appended after the old ones and the
        // names would still point at the old layout.
        if (hasData)
        {
            rewrite(true);
        }

        if (pStream.CanSeek)
        {
            // When the stream can seek, reading always starts at byte 0 whatever the current
            // position is, so a caller cannot load from the middle of a seekable stream.
            pStream.Seek(0, SeekOrigin.Begin);
        }

        using (var br = new BufferedBinaryReader(pStream, true, pMaxStreamSize))
        {
            //Le o 1° byte do stream (deve ser 0 no formato novo):
            byte b = 0;
            try
            {
                // A stream that is empty or too short makes the reader fail. That failure is
                // rethrown as EBufferError so callers only have to handle one exception type.
                b = br.readByte();
            }
            catch (Exception e)
            {
                raiseError("Invalid stream format ({0}).", e.Message);
            }

            // In this format the first byte is always 0, as written by saveToStream. Any other
            // value is rejected before the header is read.
            if (b != 0)
            {
                raiseError("Invalid buffer format.");
            }

            //Pega o header.
            var c = NEW_HEADER.Length;
            var buff = new byte[c];
            try
            {
                br.readBytes(c, buff, 0);
            }
            catch (Exception e)
            {
                raiseError("Invalid stream format ({0}).", e.Message);
            }

            // The 4 header bytes must match NEW_HEADER exactly. A stream of the right length with
            // other bytes gives a difference other than 0 and is rejected.
            if (compareByteArray(NEW_HEADER, buff) != 0)
            {
                raiseError("Invalid buffer format.");
            }

            try
            {
                //Lê a indicação de que há dados:
                b = br.readByte();
            }
            catch (Exception e)
            {
                raiseError("Invalid stream format ({0}).", e.Message);
            }

            //Só copia os dados quando tem:
            if (b != 0)
            {
                // Records are read until the reader reports end of stream, or until pMaxStreamSize
                // bytes have been read when that limit is given. A flag of 0 means no records
                // follow, and the buffer is left empty.
                while (!br.eof)
                {
                    var rec = appendRecord();
                    rec.loadFromStream(br);
                }

                // After loading, the pointer is placed on the first record so that currentRecord
                // points at loaded data.
                first();
            }
        }
    }

    #endregion

    #region Comparable method

    bool IEquatable<RPCBuffer>.Equals(RPCBuffer pOther)
    {
        if (this == pOther)
        {
            return true;
        }

        //Verifica rapidamente a quantidade de registros que tem pra poder diferir:
        if (recordCount != pOther.recordCount)
        {
            return false;
        }

        // Records are compared in storage order, field by field. The current sort, pointer and
        // field names are not part of the comparison.
        for (var i = 0; i < recordCount; i++)
        {
            var recA = _records[i];
            var recB = pOther._records[i];

            if (recA.fieldCount != recB.fieldCount)
            {
                return false;
            }

            for (var j = 0; j < recA.fieldCount; j++)
            {
                var fieldA = recA[j];
                var fieldB = recB[j];
                if (!fieldA.Equals(fieldB))
                {
                    return false;
                }
            }
        }

        return true;
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// Implementação do RPCBuffer.Destroy.
    /// </summary>
    /// <param name="pDisposing">dispose normal via código</param>
    protected virtual void internalDispose(bool pDisposing)
    {
        if (!_disposed)
        {
            // The records are freed only on an explicit Dispose. From the finalizer, the
            // references are only cleared.
            if (pDisposing)
            {
                //cleanup managed objects by calling their dispose methods
                rewrite(true);
            }

            _records = null;
            _sortList = null;

            _disposed = true;
        }
    }

    ~RPCBuffer()
    {
        //Destructor
        internalDispose(false);
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        internalDispose(true);
        // After an explicit Dispose the finalizer is not needed, so it is suppressed.
        GC.SuppressFinalize(this);
    }

    #endregion

    #region Field referencing directly myself

    /// <summary>
    /// Propriedade para operações envolvendo nome do campo no buffer.
    /// </summary>
    public class RPCFieldNameProperty
    {
        internal RPCBuffer _bufferOwner;

        public string this[int pIndex]
        {
            get => _bufferOwner.getFieldName(pIndex);
            set => _bufferOwner.setFieldName(pIndex, value);
        }
    }

    /// <summary>
    /// Retorna (ou atribui) o Tipo do campo em um buffer.
    /// </summary>
    public class RPCFieldTypeProperty
    {
        internal RPCBuffer _bufferOwner;

        public RPCFieldType this[int pIndex]
        {
            get => _bufferOwner.getFieldType(pIndex);
            set => _bufferOwner.setFieldType(pIndex, value);
        }

        public RPCFieldType this[string pName]
        {
            get => _bufferOwner.getFieldType(pName);
            set => _bufferOwner.setFieldType(pName, value);
        }
    }

    /// <summary>
    /// Propriedade para operações envolvendo o tamanho do campo no buffer.
    /// </summary>
    public class RPCFieldSizeProperty
    {
        internal RPCBuffer _bufferOwner;

        public long this[int pIndex] => _bufferOwner.getFieldSize(pIndex);


        public long this[string pName] => _bufferOwner.getFieldSize(pName);
    }

    /// <summary>
    /// Propriedade para operações envolvendo uma string no buffer.
    /// </summary>
    public class RPCFieldAsStrProperty
    {
        internal RPCBuffer _bufferOwner;

        public string this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asString;
            set => _bufferOwner.currentRecord[pIndex].asString = value;
        }

        public string this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }

    /// <summary>
    /// Propriedade para operações envolvendo número inteiro no buffer.
    /// </summary>
    public class RPCFieldAsIntProperty
    {
        internal RPCBuffer _bufferOwner;

        public int this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asInteger;

            set
            {
                var field = _bufferOwner.currentRecord[pIndex];
                // Only string-typed fields are turned into integers before writing. Other types
                // keep their type and take the value through asInteger.
                if (field.fieldType.isStrType())
                {
                    _bufferOwner.adjustFieldTypeAndSize(ref field, RPCFieldType.dtInteger, pIndex);
                }

                field.asInteger = value;
            }
        }

        public int this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }


    /// <summary>
    /// Propriedade para operações envolvendo número inteiro grande (64b) no buffer.
    /// </summary>
    public class RPCFieldAsInt64Property
    {
        internal RPCBuffer _bufferOwner;

        public long this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asLong;

            set
            {
                var field = _bufferOwner.currentRecord[pIndex];
                // String and 32-bit integer fields are turned into dtLargeint so that 64-bit
                // values fit.
                if (field.fieldType.isStrType() || field.fieldType.isIntType())
                {
                    _bufferOwner.adjustFieldTypeAndSize(ref field, RPCFieldType.dtLargeint, pIndex);
                }

                field.asLong = value;
            }
        }

        public long this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }


    /// <summary>
    /// Propriedade para operações envolvendo número inteiro sem sinal (32b) no buffer.
    /// </summary>
    public class RPCFieldAsCardinalProperty
    {
        internal RPCBuffer _bufferOwner;

        public uint this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asCardinal;
            // The cast is unchecked, so 4294967295 is stored as -1. The int setter then decides
            // whether the field type changes.
            set => _bufferOwner.fieldAsInt[pIndex] = (int)value;
        }

        public uint this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }


    /// <summary>
    /// Propriedade para operações envolvendo número inteiro word (16b sem sinal) no buffer.
    /// </summary>
    public class RPCFieldAsWordProperty
    {
        internal RPCBuffer _bufferOwner;

        public ushort this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asWord;
            set => _bufferOwner.fieldAsInt[pIndex] = (int)value;
        }

        public ushort this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }


    /// <summary>
    /// Propriedade para operações envolvendo número inteiro byte (8b sem sinal) no buffer.
    /// </summary>
    public class RPCFieldAsByteProperty
    {
        internal RPCBuffer _bufferOwner;

        public byte this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asByte;
            set => _bufferOwner.fieldAsInt[pIndex] = (int)value;
        }

        public byte this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }

    /// <summary>
    /// Propriedade para operações envolvendo número real no buffer.
    /// </summary>
    public class RPCFieldAsFloatProperty
    {
        internal RPCBuffer _bufferOwner;

        public double this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asFloat;

            set
            {
                var field = _bufferOwner.currentRecord[pIndex];
                // String, integer and boolean fields are turned into dtExtended before writing.
                // Date types keep their type.
                if (field.fieldType.isStrType() || field.fieldType.isAllIntType() ||
                    field.fieldType == RPCFieldType.dtBoolean)
                {
                    _bufferOwner.adjustFieldTypeAndSize(ref field, RPCFieldType.dtExtended, pIndex);
                }

                field.asFloat = value;
            }
        }

        public double this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }


    /// <summary>
    /// Propriedade para operações envolvendo número DateTime no buffer.
    /// 'Date' representa "Date/Datetime/Time".
    /// </summary>
    public class RPCFieldAsDateProperty
    {
        internal RPCBuffer _bufferOwner;

        public DateTime this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asDate;

            set
            {
                var field = _bufferOwner.currentRecord[pIndex];

                if (field.fieldType.isStrType() || field.fieldType.isAllIntType() ||
                    field.fieldType == RPCFieldType.dtBoolean)
                {
                    // Incompatible field types are turned into dtDateTime, not dtDate. Date and
                    // time fields keep their type.
                    _bufferOwner.adjustFieldTypeAndSize(ref field, RPCFieldType.dtDateTime, pIndex);
                }

                field.asDate = value;
            }
        }

        public DateTime this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }


    /// <summary>
    /// Propriedade para operações envolvendo número apenas de hora no buffer.
    /// 'Date' representa "Date/Datetime/Time".
    /// </summary>
    public class RPCFieldAsTimeProperty
    {
        internal RPCBuffer _bufferOwner;

        public DateTime this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asTime;

            set
            {
                var field = _bufferOwner.currentRecord[pIndex];

                if (field.fieldType.isStrType() || field.fieldType.isAllIntType() ||
                    field.fieldType == RPCFieldType.dtBoolean)
                {
                    //Força a mudança do tipo de campo (ou tipo incompatível a não ser o estilo DateTime):
                    _bufferOwner.adjustFieldTypeAndSize(ref field, RPCFieldType.dtDateTime, pIndex);
                }

                field.asTime = value;
            }
        }

        public DateTime this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }


    /// <summary>
    /// Propriedade para operações envolvendo número DateTime formato ISO 8601 no buffer.
    /// 'Date' representa "Date/Datetime/Time".
    /// </summary>
    public class RPCFieldAsDateTimeProperty
    {
        internal RPCBuffer _bufferOwner;

        public DateTime this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asDateTime;

            set
            {
                var field = _bufferOwner.currentRecord[pIndex];

                if (field.fieldType.isStrType() || field.fieldType.isAllIntType() ||
                    field.fieldType == RPCFieldType.dtBoolean)
                {
                    //Força a mudança do tipo de campo (ou tipo incompatível a não ser o estilo DateTime):
                    _bufferOwner.adjustFieldTypeAndSize(ref field, RPCFieldType.dtDateTime, pIndex);
                }


                field.asDateTime = value;
            }
        }

        public DateTime this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }

    /// <summary>
    /// Propriedade para operações envolvendo valor booleano no buffer.
    /// </summary>
    public class RPCFieldAsBoolProperty
    {
        internal RPCBuffer _bufferOwner;

        public bool this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asBoolean;

            set
            {
                var field = _bufferOwner.currentRecord[pIndex];
                // Only string fields change type before writing. Numeric fields take the boolean
                // through asBoolean.
                if (field.fieldType.isStrType())
                {
                    //Força a mudança do tipo de campo (ou tipo incompatível a não ser boolean):
                    _bufferOwner.adjustFieldTypeAndSize(ref field, RPCFieldType.dtBoolean, pIndex);
                }

                field.asBoolean = value;
            }
        }

        public bool this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }


    /// <summary>
    /// Propriedade para operações envolvendo array de bytes no buffer.
    /// </summary>
    public class RPCFieldAsByteArrayProperty
    {
        internal RPCBuffer _bufferOwner;

        public byte[] this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asByteArray;
            set => _bufferOwner.currentRecord[pIndex].asByteArray = value;
        }

        public byte[] this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }


    /// <summary>
    /// Propriedade para operações envolvendo variante no buffer.
    /// </summary>
    public class RPCFieldAsVariantProperty
    {
        internal RPCBuffer _bufferOwner;

        public object this[int pIndex]
        {
            get => _bufferOwner.currentRecord[pIndex].asVariant;
            set => _bufferOwner.currentRecord[pIndex].asVariant = value;
        }

        public object this[string pName]
        {
            get => this[_bufferOwner.internalGetFieldIndexByName(pName, true)];
            set => this[_bufferOwner.internalGetFieldIndexByName(pName, true)] = value;
        }
    }

    #endregion
}
}
